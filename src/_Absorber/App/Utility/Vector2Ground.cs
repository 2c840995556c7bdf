/*
 * Each frame, in edit mode too, draws a line from this object straight down to the first hit on
 * the FrustrumProjection layer and moves groundPoint to that hit. The type is marked obsolete as
 * an error, so any code referencing it fails to compile.
 */
using UnityEngine;

namespace _Absorber.App.Utility
{
    [System.Obsolete("No longer used", true)]
    [ExecuteAlways]
    [RequireComponent(typeof(LineRenderer))]
    public class Vector2Ground : MonoBehaviour
    {
        [SerializeField] private Transform groundPoint;

        [SerializeField] private float lineWidth = 0.0015f;

        private LineRenderer posVector;

        private void Start()
        {
            posVector = GetComponent<LineRenderer>();

            posVector.startWidth = lineWidth;
            posVector.endWidth = lineWidth;
        }

        private void Update()
        {
            Vector3[] positions;

            if (!Physics.Raycast(new Ray(transform.position, Vector3.down), out var hit, float.PositiveInfinity,
                                 LayerMask.GetMask("FrustrumProjection")))
            {
                // With no hit, both ends are the object's own position, which draws a zero-length
                // line.
                positions = new[] { transform.position, transform.position };
            }
            else
            {
                positions = new[] { transform.position, hit.point };
            }

            posVector.SetPositions(positions);
            groundPoint.position = hit.point;
        }
    }
}
