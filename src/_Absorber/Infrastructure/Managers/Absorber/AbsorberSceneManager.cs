/*
 * Holds the scene objects for map, alignment space, device, marker, world and UI, which other code
 * reads through this session-scoped manager. AbsorberSceneManagerInstance fills them through
 * UpdateSceneRefs when a scene wakes, and ClearSceneReferences drops them. Outside this class the
 * references change only through those two methods or the inspector. Init and CleanUp from
 * ISessionComponent do nothing.
 */
using _Absorber.Core.Managers.Absorber;
using _Absorber.Core.Managers.Session;
using UnityEngine;
using UnityEngine.Serialization;

namespace _Absorber.Infrastructure.Managers.Absorber
{
    public class AbsorberSceneManager : AbsorberManager<AbsorberSceneManager>, ISessionComponent
    {
        [SerializeField] private GameObject mapObject;
        [FormerlySerializedAs("roomObject")]
        [SerializeField] private GameObject alignmentSpaceObject;
        [SerializeField] private GameObject deviceObject;
        [SerializeField] private GameObject markerObject;
        [SerializeField] private GameObject worldObject;
        [SerializeField] private GameObject uiObject;

        public GameObject MapContainer
        {
            get => mapObject;
            private set => mapObject = value;
        }

        public GameObject AlignmentSpaceContainer
        {
            // Falls back to the world object when no alignment space is assigned, so scenes that
            // only set the world still return a container.
            get => alignmentSpaceObject == null ? worldObject : alignmentSpaceObject;
            private set => alignmentSpaceObject = value;
        }

        public GameObject DeviceContainer
        {
            get => deviceObject;
            private set => deviceObject = value;
        }

        public GameObject MarkerContainer
        {
            get => markerObject;
            private set => markerObject = value;
        }

        public GameObject WorldContainer
        {
            get => worldObject;
            private set => worldObject = value;
        }

        /// <summary>
        /// Returns the world object's parent when it has one and the world object itself otherwise.
        /// For example, a world object nested under a rig object yields the rig, while an unset
        /// world yields null.
        /// </summary>
        public GameObject AlignmentContainer => (worldObject?.transform?.parent == null)
            ? worldObject
            : worldObject?.transform?.parent?.gameObject;

        public GameObject UIContainer
        {
            get => uiObject;
            private set => uiObject = value;
        }

        /// <summary>
        /// Clears out all Scene references to make sure we don't keep ref between sessions
        /// </summary>
        public void ClearSceneReferences()
        {
            mapObject = null;
            deviceObject = null;
            markerObject = null;
            worldObject = null;
            uiObject = null;
        }

        /// <summary>
        /// Overwrites all six references at once, including with null, so a scene that leaves a
        /// slot empty clears what the previous scene set.
        /// </summary>
        public void UpdateSceneRefs(GameObject map, GameObject device, GameObject marker, GameObject world,
            GameObject ui, GameObject alignmentSpace)
        {
            mapObject = map;
            deviceObject = device;
            markerObject = marker;
            worldObject = world;
            uiObject = ui;
            alignmentSpaceObject = alignmentSpace;
        }

        public void Init()
        {
        }

        public void CleanUp()
        {
        }
    }
}
