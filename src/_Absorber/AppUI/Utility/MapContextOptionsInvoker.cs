/*
 * Opens a context menu when the active map is right-clicked, and closes any open menu on every
 * pointer press. While enabled it listens to the active map's event receiver. A right click that
 * is not a drag is converted into map render coordinates. A locatable object found there is
 * preferred, and terrain options are the fallback when the map raycast hits a surface. Pointer
 * down comes before click, so the old menu closes before a new one opens.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility;
using _Absorber.Infrastructure.InputManager;
using _Absorber.Infrastructure.InputManager.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Extensions;
using _Absorber.Infrastructure.UI.ContextMenu;
using Doozy.Runtime.Signals;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using UnityEngine.EventSystems;
using MathUtils = _Absorber.Core.Utility.MathUtils;

namespace _Absorber.AppUI.Utility
{
    [AbsLog]
    public class MapContextOptionsInvoker : MonoBehaviour
    {
        #region Serialized Fields

        [SerializeField]
        private ContextOptionGroup terrainContextOptions;

        [SerializeField]
        private LayerMask tooltipLayerMask;

        #endregion

        #region Private Fields

        private Camera _camera;

        private MapEventReceiverBase _eventReceiver;

        #endregion

        #region Private Properties

        /// <summary>
        /// Camera.main is looked up once and cached for later clicks.
        /// </summary>
        private Camera MainCamera => _camera ??= Camera.main;

        #endregion

        #region Unity Callbacks

        private void OnEnable()
        {
            // The receiver is kept so that OnDisable unsubscribes from the same instance it
            // subscribed to.
            _eventReceiver = ActiveMap.EventReceiver;
            _eventReceiver.PointerDownEvent += OnPointerDown;
            _eventReceiver.PointerClickEvent += OnPointerClick;
        }

        private void OnDisable()
        {
            // Unity's boolean test skips unsubscribing when the receiver was destroyed or never
            // set.
            if (_eventReceiver)
            {
                _eventReceiver.PointerDownEvent -= OnPointerDown;
                _eventReceiver.PointerClickEvent -= OnPointerClick;
            }
        }

        #endregion

        #region Pointer Callbacks

        private void OnPointerDown(PointerEventData data) { Signal.Send(StreamId.DataStream.CloseContextMenu, ""); }

        private void OnPointerClick(PointerEventData data)
        {
            // A click that ends a drag opens no menu.
            if (data.dragging) return;

            if (data.button == PointerEventData.InputButton.Right)
            {
                OpenContextMenu(data.position);
            }
        }

        #endregion

        #region Private Methods

        private void OpenContextMenu(Vector2 data)
        {
            // Without primary raycaster data, the coordinate falls back to the origin instead of
            // aborting.
            var mapCoord = MathUtils.CanvasToTextureRaycasterData.PrimaryData?.TransformScreenPointToRenderPoint(data) ?? Vector2.zero;

            var locatable = MonoBehaviourSingleton<MapLocatableManager>.Instance.CheckArea(mapCoord, MainCamera, tooltipLayerMask);
            if (locatable)
            {
                // A locatable either runs its own action or shows the default option group,
                // extended with its additional options.
                if (!locatable.UseDefaultContextOptions)
                    locatable.ActivateContextAction();
                else
                    locatable.MapLocatableContextOptions.ActivateContextOptionsGroup(locatable, additionalOptions: locatable.AdditionalContextOptions);
            }
            else
            {
                var result = ActiveMap.Current.RaycastMapFromCanvasPoint(mapCoord);

                if (result.location.HasValue)
                {
                    // Terrain options need both a location and a surface, so a hit location with
                    // no surface opens nothing.
                    if (result.surface.HasValue) terrainContextOptions.ActivateContextOptionsGroup(result.location);
                }
            }
        }

        #endregion

        #region Logging

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // SubsystemRegistration runs when each play session starts. Replacing a Lazy that was
            // already used makes the next Logger access fetch a fresh logger.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<MapContextOptionsInvoker>());
            }
        }

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<MapContextOptionsInvoker>());
        private static ILogger Logger => _loggerLazy.Value;

        #endregion
    }
}
