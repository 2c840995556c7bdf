/*
 * Forwards EventSystem select, deselect, pointer-down, click and drag callbacks to the
 * PointerHandler of the owning locatable. Nothing is forwarded until SetOwner is called. When the
 * owner is killed, the kill handler clears the reference and every callback returns early from
 * then on.
 */
#region

using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using UnityEngine.EventSystems;

#endregion

namespace _Absorber.Infrastructure.Managers.MapLocatables.Input
{
    /// <summary>
    ///     Отвечает за передачу EventSystem-коллбеков в <see cref="ILocatablePointerHandler" />.
    /// </summary>
    [AbsLog]
    public class LocatablePointerBridge : MonoBehaviour, IInteractablePointerHandler
    {
        #region Fields

        /// <summary>
        /// Null before SetOwner and after the owner's kill; each callback checks it.
        /// </summary>
        private UniversalMapLocatable _owner;

        #endregion

        #region Logger

        private static ILogger Logger => _loggerLazy.Value;

        #endregion

        /// <summary>
        /// Call this before the bridge receives input. The kill subscription made here is what
        /// later stops forwarding.
        /// </summary>
        public void SetOwner(UniversalMapLocatable owner)
        {
            _owner = owner;
            _owner.OnKill += OwnerOnOnKill;
        }

        #region Pointer Callbacks Handlers

        /// <summary>
        /// The explicit == null, rather than ?., uses Unity's overloaded equality, so a destroyed
        /// owner component also counts as absent.
        /// </summary>
        public void OnSelect(BaseEventData eventData)
        {
            // ReSharper disable once Unity.NoNullPropagation
            if (_owner == null) return;
            _owner
                .PointerHandler
                .OnSelect(eventData);
        }

        public void OnDeselect(BaseEventData eventData)
        {
            // ReSharper disable once Unity.NoNullPropagation
            if (_owner == null) return;
            _owner
                .PointerHandler
                .OnDeselect(eventData);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // ReSharper disable once Unity.NoNullPropagation
            if (_owner == null) return;
            _owner
                .PointerHandler
                .OnPointerDown(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            // ReSharper disable once Unity.NoNullPropagation
            if (_owner == null) return;
            _owner
                .PointerHandler
                .OnDrag(eventData);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // ReSharper disable once Unity.NoNullPropagation
            if (_owner == null) return;
            _owner
                .PointerHandler
                .OnBeginDrag(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // ReSharper disable once Unity.NoNullPropagation
            if (_owner == null) return;
            _owner
                .PointerHandler
                .OnEndDrag(eventData);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // ReSharper disable once Unity.NoNullPropagation
            if (_owner == null) return;
            _owner
                .PointerHandler
                .OnPointerClick(eventData);
        }

        #endregion

        /// <summary>
        /// The argument is ignored; any kill raised through this subscription clears the current
        /// owner.
        /// </summary>
        private void OwnerOnOnKill(IKillable owner)
        {
            _owner = null;
        }

        #region LoggerEntity

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<LocatablePointerBridge>());

        /// <summary>
        /// Replaces a logger cached by an earlier play session, because static fields can outlive
        /// the session when domain reload is off.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<LocatablePointerBridge>());
        }

        #endregion
    }
}
