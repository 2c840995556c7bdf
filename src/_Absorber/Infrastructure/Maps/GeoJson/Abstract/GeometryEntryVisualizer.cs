/*
 * Base class for a map node that keeps a true location and a visual location raised above it by
 * SurfaceOffset. It moves its transform to the visual location and forwards selection, pointer and
 * drag events to public Action fields. Its lifecycle runs through the explicit IKillableComponent
 * methods: awake marks it alive, and destroy marks it dead, resets the true location and drops
 * every subscriber before calling the subclass hook. Location changes are ignored while the node
 * is not alive, so TrueLocation only takes effect between KillableAwake and KillableDestroy.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.Audio;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using UnityEngine.EventSystems;
using Debug = UnityEngine.Debug;


namespace _Absorber.Infrastructure.Maps.GeoJson.Abstract
{
    [AbsLog]
    public abstract class GeometryEntryVisualizer : MonoBehaviour, IKillableComponent, IInteractablePointerHandler
    {
        /// <summary>
        /// Starting value of SurfaceOffset, so a node at altitude 10 is shown at 12.5.
        /// </summary>
        private const float DefaultNewAltOffset = 2.5f;

        /// <summary>
        /// Fired only when UpdateLocation is called with announceUpdate set to true; setting
        /// TrueLocation does not raise it.
        /// </summary>
        public Action<GeometryEntryVisualizer> OnLocationUpdated;

        public Action<GeometryEntryVisualizer, BaseEventData> OnSelected;
        public Action<GeometryEntryVisualizer, BaseEventData> OnDeselected;

        public Action<GeometryEntryVisualizer, PointerEventData> OnPointerDowned;
        public Action<GeometryEntryVisualizer, PointerEventData> OnClicked;
        public Action<GeometryEntryVisualizer, PointerEventData> OnDragged;

        private NetworkLocation _trueLocation;

        /// <summary>
        /// The location of the visual node on the map surface
        /// </summary>
        private NetworkLocation _visualLocation;

        /// <summary>
        /// Set by KillableAwake and cleared by KillableDestroy; it gates UpdateLocation.
        /// </summary>
        private bool _isAlive;

        #region IKillableComponent

        void IKillableComponent.KillableAwake()
        {
            _isAlive = true;
            KillableAwake();
        }

        void IKillableComponent.KillableStart()
        {
            KillableStart();
        }

        void IKillableComponent.KillableDestroy()
        {
            // Cleared first, so any UpdateLocation call made by the subclass hook below is
            // ignored.
            _isAlive = false;
            _trueLocation = new NetworkLocation();
            OnLocationUpdated = null;
            OnSelected = null;
            OnDeselected = null;
            OnPointerDowned = null;
            OnClicked = null;
            OnDragged = null;
            KillableDestroy();
        }

        protected abstract void KillableAwake();
        protected abstract void KillableStart();
        protected abstract void KillableDestroy();

        #endregion

        #region Location Updates

        public NetworkLocation TrueLocation
        {
            get => _trueLocation;
            // Goes through the virtual UpdateLocation without announcing the change, so subclass
            // overrides still run.
            set => UpdateLocation(value);
        }

        public NetworkLocation VisualLocation => _visualLocation;

        private float _surfaceOffset = DefaultNewAltOffset;

        public float SurfaceOffset
        {
            get => _surfaceOffset;
            // Only VisualLocation is recomputed here; in this class the transform catches up on
            // the next UpdateLocation.
            set
            {
                _surfaceOffset = value;
                RecalculateSurfaceElevation();
            }
        }


        protected bool IsAlive => _isAlive;

        protected virtual void UpdateLocation(NetworkLocation location, bool announceUpdate = false)
        {
            // Updates before awake or after destroy are dropped entirely, including the transform
            // move.
            if (!_isAlive)
            {
                return;
            }

            _trueLocation = location;
            // Must come before the transform move so subclasses see the new VisualLocation. The
            // transform itself follows the visual location.
            RecalculateSurfaceElevation();

            // force update transform
            transform.position = LocationMapService.Instance.MapToWorldPosition(_visualLocation.ToLocation());

            if (announceUpdate)
            {
                // Invoked after the transform move, so listeners see the new position.
                OnLocationUpdated?.Invoke(this);
            }
        }

        #endregion

        #region Pointer Down Event

        public virtual void OnSelect(BaseEventData eventData)
        {
            OnSelected?.Invoke(this, eventData);
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            OnDeselected?.Invoke(this, eventData);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // Makes this object the EventSystem's selected object before pointer-down listeners
            // run.
            EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            OnPointerDowned?.Invoke(this, eventData);
        }

        /// <summary>
        /// Called after OnPointerUp
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerClick(PointerEventData eventData)
        {
            OnClicked?.Invoke(this, eventData);
        }

        /// <summary>
        /// Forwarded for every mouse button, whereas the drag start and end sounds below skip the
        /// right button.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            OnDragged?.Invoke(this, eventData);
        }

        /// <summary>
        /// Empty by default; subclasses override it to show a selection state that is set from
        /// code.
        /// </summary>
        public virtual void SetManualSelected(bool isSelected)
        {
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            // ignore right click
            if (eventData.button != PointerEventData.InputButton.Right)
            {
                StaticAudioClipLookup.Instance.PlayClip(AudioClipType.DragStart, transform.position);
            }
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            // ignore right click
            if (eventData.button != PointerEventData.InputButton.Right)
            {
                StaticAudioClipLookup.Instance.PlayClip(AudioClipType.DragEnd, transform.position);
            }
        }

        #endregion

        #region Visuals

        /// <summary>
        /// The visual altitude is the true altitude plus the offset, for example 40 + 2.5 = 42.5.
        /// Latitude and longitude stay as in the true location.
        /// </summary>
        protected virtual void RecalculateSurfaceElevation()
        {
            _visualLocation = _trueLocation;
            _visualLocation.Altitude += _surfaceOffset;
        }

        #endregion


        #region Logging

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // supply new logger to lambda if already evaluated
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<GeometryEntryVisualizer>());
            }
        }

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<GeometryEntryVisualizer>());
        private static ILogger Logger => _loggerLazy.Value;

        #endregion
    }
}
