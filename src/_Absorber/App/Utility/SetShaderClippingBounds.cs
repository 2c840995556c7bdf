/*
 * Publishes this object's transform as global shader matrices that map world space to box space
 * and back, in edit mode as well as play mode. At Start it also sets the global tileset-visible
 * count to zero.
 */
using UnityEngine;

namespace _Absorber.App.Utility {
    [ExecuteAlways]
    public class SetShaderClippingBounds : MonoBehaviour {
        private static readonly int TilesetsVisible = Shader.PropertyToID("_TilesetsVisible");
        private static readonly int BoxToWorld = Shader.PropertyToID("_BoxToWorld");
        private static readonly int WorldToBox = Shader.PropertyToID("_WorldToBox");

        private void Start() {
            Shader.SetGlobalMatrix(WorldToBox, transform.worldToLocalMatrix);
            Shader.SetGlobalMatrix(BoxToWorld, transform.localToWorldMatrix);
            Shader.SetGlobalInt(TilesetsVisible, 0);
        }

        [ExecuteAlways]
        private void Update() {
            // The matrices are only re-sent on frames where the transform is flagged as changed.
            if (!transform.hasChanged)
                return;

            Shader.SetGlobalMatrix(WorldToBox, transform.worldToLocalMatrix);
            Shader.SetGlobalMatrix(BoxToWorld, transform.localToWorldMatrix);
        }

        public void DebugSetTilesVisible(int count) {
            Shader.SetGlobalInt(TilesetsVisible, count);
        }

        private void OnDrawGizmosSelected() {
            Gizmos.matrix = transform.localToWorldMatrix;
            // Draws the unit cube centred at the origin, from -0.5 to 0.5 on each local axis,
            // which is the box the matrices describe.
            Gizmos.DrawWireCube(Vector3.zero, Vector3.one);
        }
    }
}
