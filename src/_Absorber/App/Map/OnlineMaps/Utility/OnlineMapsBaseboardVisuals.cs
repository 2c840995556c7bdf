using UnityEngine;

namespace _Absorber.App.Map.OnlineMaps.Utility
{
    [AbsLog]
    public class OnlineMapsBaseboardVisuals : MonoBehaviour
    {
        /// <summary>
        /// The board is a visual block; its scene height is fixed, so it does not grow with map
        /// width.
        /// </summary>
        const float MaxHeight = 5f;

        [SerializeField]
        BoxCollider mapBoundsCollider;
        [SerializeField]
        BoxCollider mapInteractionCollider;

        public void UpdateMapSize(Vector2 dim)
        {
            // For scale.y, we are setting a max height of 5 so that the base board can be seen from an appreciable distance,
            // but is also limited such that it can be a visual element only and not interactable
            transform.SetLocalPositionAndRotation(Vector3.up   * (MaxHeight / 2f),
                                                  Quaternion.Euler(0f, 0f, 0f));
            // Width and depth follow the map's scene dimensions, so a 2 by 2 map gets a 2 by 5 by
            // 2 block centred 2.5 up.
            transform.localScale = new Vector3(dim.x, MaxHeight, dim.y);

            // Scale the collider to the width/length of the map
            mapInteractionCollider.size = new Vector3(dim.x, mapInteractionCollider.size.y, dim.y);
            // Only width and depth follow the map, so the colliders keep their configured heights.
            mapBoundsCollider.size      = new Vector3(dim.x, mapBoundsCollider.size.y,      dim.y);
        }
    }
}
