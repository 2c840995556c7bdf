/*
 * Attaches a pooled LocatableCameraVisualizer to each map locatable built with this component and
 * parents it under the locatable's UI container. The pool is created on the first InitComponent
 * call. It is then reused for every later locatable built from the same asset and disposed in
 * OnDestroy. Headless runs skip the work entirely, so no pool or camera exists there.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.ObjectPool;
using _Absorber.Core.Testing;
using _Absorber.Infrastructure.MapLocatables.LocatableCamera;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using UnityEngine;

namespace _Absorber.App.Components.Absorber.Model.Components.FieldOfView
{
    [CreateAssetMenu(fileName = "FieldOfViewCameraComponent",
        menuName = "ScriptableObjects/Factory/Components/FieldOfViewCameraComponent")]
    [AbsLog("Red")]
    public class FieldOfViewCameraComponent : MapLocatableComponent
    {
        [SerializeField]
        private LocatableCameraVisualizer cameraPrefab;

        private KillableComponentControllerPool _cameraPool;
        
        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            if (PlatformUtils.IsRunningHeadless) return;

            // The pool is created with initial size 0, so nothing is prewarmed and the first Get
            // has to instantiate the prefab.
            if (_cameraPool == null)
            {
                _cameraPool = new KillableComponentControllerPool(parent: null, initialSize: 0,
                    prefab: cameraPrefab.gameObject, objectName: "Camera Pooled Object");
            }

            var camera = _cameraPool.Get<LocatableCameraVisualizer>(mapLocatable);
            // Passing false for worldPositionStays keeps the prefab's local position, rotation and
            // scale relative to the UI container. Init runs only after parenting.
            camera.transform.SetParent(mapLocatable.UIContainer.transform, false);
            camera.Init(mapLocatable);
        }


        private void OnDestroy()
        {
            _cameraPool?.Dispose();
        }
        
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;
        private static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(() => ZLog.GetLogger<FieldOfViewCameraComponent>());

        /// <summary>
        /// Runs at play start. If a logger was already created, for example in an earlier play
        /// session without a domain reload, the Lazy is replaced so the next access fetches a new
        /// one.
        /// </summary>
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod() => UpdateLogger();

        private static void UpdateLogger()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new System.Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<FieldOfViewCameraComponent>());
        }
    }
}
