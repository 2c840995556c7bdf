/*
 * Relays follow-camera changes to UI code. Bind subscribes to the FollowCameraChanged command
 * stream and re-raises each received Camera as MapCameraChanged, and Unbind detaches. OnSerialize
 * stores the controller in its element's userData so that descendants can find it through
 * GetParentMapViewController.
 */
using System;
using _Absorber.Core.Events;
using _Absorber.Core.Extensions.Logging;
using static Doozy.Runtime.Signals.StreamId;
using JetBrains.Annotations;
using Plugins.Doozy.Runtime.SignalUtility;
using UnityEngine;
using UnityEngine.UIElements;
using Ulink.Runtime;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.AppUI.Components.Composite.MainView.MapView.Controllers
{
    [AbsLog]
    public class MapViewController : IUlinkController
    {
        #region Logging
        /// <summary>
        /// Resets the cached logger at subsystem registration, only if one was already created, so
        /// the next access builds a new one.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (!_loggerLazy.IsValueCreated)
                return; 
            _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<MapViewController>());
        }
        static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<MapViewController>());
        static ILogger Logger => _loggerLazy.Value;
        #endregion
        
        VisualElement _controllerRoot;
        public event Action<Camera> MapCameraChanged;
        readonly SignalProcessor<CommandStream, Camera> _followCameraChanged = new(CommandStream.FollowCameraChanged);
        /// <summary>
        /// It has no setter or initializer, so it always reads false.
        /// </summary>
        public bool RuntimeOnly { get; }

        public void OnSerialize(VisualElement element)
        {
            _controllerRoot = element;
            _controllerRoot.userData = this;
        }

       
        public void Bind()
        {
            _followCameraChanged.DataReceived += OnCameraChanged;
        }

        public void Unbind()
        {
            _followCameraChanged.DataReceived -= OnCameraChanged;
        }

        void OnCameraChanged(Camera camera)
        {
            MapCameraChanged?.Invoke(camera);
        }


        /// <summary>
        /// Starts at the element's parent, so the element itself is never checked. It returns the
        /// nearest ancestor whose userData is a MapViewController, or null after passing the root.
        /// </summary>
        public static MapViewController GetParentMapViewController(VisualElement element)
        {
            var parent = element.parent;
            while (parent is null == false)
            {
                if (parent is not null && parent.userData is MapViewController mapElement)
                    return mapElement;

                parent = parent.parent;
            }

            return null;
        }
    }
}
