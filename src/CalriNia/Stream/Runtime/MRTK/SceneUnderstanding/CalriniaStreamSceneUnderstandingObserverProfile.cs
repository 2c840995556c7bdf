/*
 * MRTK profile asset holding the settings of the stream scene-understanding observer: update
 * timing, which data is requested and within what radius, which surface types, mesh detail and
 * materials. The fields are serialized and edited on the asset in the inspector. Code reads them
 * only through read-only properties, so values change only through the asset.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.SpatialAwareness;
using UnityEngine;

namespace Calrinia.Stream.Runtime.MRTK.SceneUnderstanding
{
    /// <summary>
    /// Configuration profile of the CalriniaStreamSceneUnderstandingObserver (read by its ReadProfile).
    /// </summary>
    [CreateAssetMenu(menuName = "Mixed Reality/Toolkit/Profiles/Calrinia Stream Scene Understanding Observer Profile", fileName = "CalriniaStreamSceneUnderstandingObserverProfile")]
    public class CalriniaStreamSceneUnderstandingObserverProfile : BaseMixedRealityProfile
    {
        /// <summary>
        /// The initializers here are what a fresh instance carries, such as the one made with
        /// ScriptableObject.CreateInstance when the MRTK profile is built in code.
        /// </summary>
        [SerializeField]
        [Tooltip("Whether the observer updates its data at the update interval, or only when UpdateOnDemand is called.")]
        private bool autoUpdate = true;

        /// <summary>
        /// This class enforces no range, so any float, including zero or a negative value, reaches
        /// readers of UpdateInterval.
        /// </summary>
        [SerializeField]
        [Tooltip("Seconds between two updates.")]
        private float updateInterval = 3.5f;

        [SerializeField]
        [Tooltip("Whether the observer updates once as soon as it is initialized.")]
        private bool updateOnceInitialized = true;

        [SerializeField]
        [Tooltip("Whether scene objects get GameObjects in the scene.")]
        private bool createGameObjects = true;

        /// <summary>
        /// Not clamped either; 5 is only the default.
        /// </summary>
        [SerializeField]
        [Tooltip("Radius in metres around the camera within which scene data is requested.")]
        private float queryRadius = 5f;

        [SerializeField]
        [Tooltip("Whether mesh data is requested from the mesh subsystem.")]
        private bool requestMeshData = true;

        [SerializeField]
        [Tooltip("Whether plane data is requested from the plane subsystem.")]
        private bool requestPlaneData = true;

        /// <summary>
        /// Flags enum whose default combines four surface types with bitwise OR. Any other type
        /// stays off until it is added on the asset.
        /// </summary>
        [SerializeField]
        [Tooltip("The surface types to observe.")]
        private SpatialAwarenessSurfaceTypes surfaceTypes = SpatialAwarenessSurfaceTypes.Floor | SpatialAwarenessSurfaceTypes.Ceiling | SpatialAwarenessSurfaceTypes.Wall | SpatialAwarenessSurfaceTypes.Platform;

        [SerializeField]
        [Tooltip("Level of detail of the world mesh.")]
        private SpatialAwarenessMeshLevelOfDetail worldMeshLevelOfDetail = SpatialAwarenessMeshLevelOfDetail.Coarse;

        /// <summary>
        /// Both materials default to null, so an asset that leaves them unset hands null to readers
        /// of DefaultMaterial and DefaultWorldMeshMaterial.
        /// </summary>
        [SerializeField]
        [Tooltip("Material of the planar scene objects.")]
        private Material defaultMaterial = null;

        [SerializeField]
        [Tooltip("Material of the world mesh.")]
        private Material defaultWorldMeshMaterial = null;

        /// <summary>
        /// Getters without setters, so code cannot change the profile through them.
        /// </summary>
        public bool AutoUpdate => autoUpdate;
        public float UpdateInterval => updateInterval;
        public bool UpdateOnceInitialized => updateOnceInitialized;
        public bool CreateGameObjects => createGameObjects;
        public float QueryRadius => queryRadius;
        public bool RequestMeshData => requestMeshData;
        public bool RequestPlaneData => requestPlaneData;
        public SpatialAwarenessSurfaceTypes SurfaceTypes => surfaceTypes;
        public SpatialAwarenessMeshLevelOfDetail WorldMeshLevelOfDetail => worldMeshLevelOfDetail;
        public Material DefaultMaterial => defaultMaterial;
        public Material DefaultWorldMeshMaterial => defaultWorldMeshMaterial;
    }
}
