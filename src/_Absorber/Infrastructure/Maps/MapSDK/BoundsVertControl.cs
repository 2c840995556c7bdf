using _Absorber.Core.Maps.Absorber;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.MapSDK
{
    [RequireComponent(typeof(BoxCollider))]
    public class BoundsVertControl : MonoBehaviour
    {
        /// <summary>
        /// Offset of the Bounds in the Y plane above the map's transform,
        /// and from the headset height
        /// *Note: This value adds directly to the bounds above the map, if headset height is lower than it, it will make it just
        /// high enough to touch the headset
        /// </summary>
        [SerializeField] private float limitAboveHead = 0.45f;

        /// <summary>
        ///  The Range for which the headset will no longer shift the bounds of the Y plane
        /// </summary>
        [SerializeField] private float deadZoneBound = 0.05f;

        [SerializeField] private AbsorberMap map;

        public BoxCollider bounds { get; private set; }
        private Camera headSet;

        private float deadZoneCenter;

        private void Awake()
        {
            bounds = GetComponent<BoxCollider>();
            headSet = Camera.main;
            // The head's starting height is the first dead-zone center.
            deadZoneCenter = headSet.transform.position.y;
        }

        private void Update()
        {
            // While the head is at or below the map, the bounds are left as they are.
            if (map.transform.position.y >= headSet.transform.position.y) return;
            var headPos = headSet.transform.position.y - deadZoneCenter;
            var height =
                headSet.transform.position.y - map.transform.position.y + limitAboveHead;

            // Moving past the dead zone drags its center along so the head stays at the edge.
            // Moving up adds nothing extra; moving down adds the full zone width. Inside the zone
            // the added amount shrinks as the head rises, e.g. headPos 0.02 with bound 0.05 adds
            // 0.03.
            if (headPos > deadZoneBound)
                deadZoneCenter = headSet.transform.position.y - deadZoneBound;
            else if (headPos < -deadZoneBound)
            {
                height += deadZoneBound * 2;
                deadZoneCenter = headSet.transform.position.y + deadZoneBound;
            }
            else height += deadZoneBound - headPos;

            bounds.size = new Vector3(bounds.size.x, height, bounds.size.z);
            // The center is half the height, so the box rises from the object's origin.
            bounds.center = new Vector3(bounds.center.x, height / 2, bounds.center.z);
        }
    }
}
