/*
 * Locks global input action maps while the pointer is over UI elements, by watching pointer moves
 * across the whole panel of a UIDocument.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.InputManager.ActionMaps;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Utility
{
    [RequireComponent(typeof(UIDocument))]
    [AbsLog]
    public class UIInteractionLockout : MonoBehaviour
    {
        [SerializeField]
        private UIDocument targetDocument;

        private VisualElement _root;

        private void Start()
        {
            _root = targetDocument.rootVisualElement;
            if (_root == null) return;

            // Climbs from the document root to the topmost ancestor, so moves anywhere in the
            // panel reach the callback and the bare root can be told apart from real elements.
            while (_root.parent != null)
            {
                _root = _root.parent;
            }

            _root.RegisterCallback<PointerMoveEvent>(OnPointerMove);
        }

        /// <summary>
        /// The lock is on when the target is any element other than that topmost root. It is off
        /// over the root or when there is no target.
        /// </summary>
        private void OnPointerMove(PointerMoveEvent evt) { ScriptableObjectSingleton<ActionMapContainer>.Instance.SetGlobalLockState(evt.target != null && evt.target != _root); }

        private void OnValidate()
        {
            // RequireComponent guarantees a UIDocument on this object, so an empty field is filled
            // from it in the editor.
            if (targetDocument == null) targetDocument = GetComponent<UIDocument>();
        }

        #region Logging

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<UIInteractionLockout>());
            }
        }

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<UIInteractionLockout>());
        private static ILogger Logger => _loggerLazy.Value;

        #endregion
    }
}
