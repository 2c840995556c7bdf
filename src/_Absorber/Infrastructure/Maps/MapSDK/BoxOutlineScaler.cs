/*
 * Stretches a box outline made of two x lines, two z lines, four end caps and a base plate to the
 * map's dimensions, every frame in the editor and in play. Update calls Scale only when all parts
 * are assigned with exactly two, two and four entries.
 */
using _Absorber.Core.Maps.Absorber;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.MapSDK
{
    [ExecuteAlways]
    public class BoxOutlineScaler : MonoBehaviour
    {
        [SerializeField] private Vector3 scale;
        public Vector2 ScaleMult = Vector2.one;

        public Vector3 mapFitter;
        public float xSize = 1;
        public float zSize = 1;
        [SerializeField] private Transform[] xElements;
        [SerializeField] private Transform[] zElements;
        [SerializeField] private Transform[] endCaps;
        [SerializeField] private Transform basePlate;

        [SerializeField] private AbsorberMap map;

        /// <summary>
        /// Reads both line pairs and the base plate without checks, so direct callers must set up
        /// the parts as Update requires.
        /// </summary>
        public void Scale()
        {
            // The x of the map dimensions scales width and its y scales depth; with no map the
            // outline keeps its base size.
            ScaleMult = map != null ? map.GetMapDimensions() : Vector2.one;
            //Size of the outside lines
            for (var i = 0; i < 2; i++)
            {
                var x = xElements[i];
                var z = zElements[i];
                // Element 0 goes on the positive side and element 1 on the negative side.
                var zValue = i == 0 ? 1 : -1;

                x.localScale = new Vector3(ScaleMult.x * scale.x, 1, 1);
                x.localPosition = new Vector3(0, 0, ScaleMult.y * zValue * scale.z * zSize / 2);
                z.localScale = new Vector3(1, 1, ScaleMult.y * scale.z);
                z.localPosition = new Vector3(ScaleMult.x * zValue * scale.x * xSize / 2, 0, 0);
            }

            //Ends under the outside lines
            for (var i = 0; i < endCaps.Length; i++)
            {
                var cap = endCaps[i];
                // Indices 0 to 3 walk around the box as (+,+), (-,+), (-,-), (+,-); with ScaleMult
                // (2, 3), scale 1 and sizes 1, the caps sit at x ±1, z ±1.5.
                var xdir = i % 3 == 0 ? 1 : -1;
                var zdir = i < 2 ? 1 : -1;
                var pos = new Vector3(xdir * (ScaleMult.x * xSize * scale.x / 2),
                    0,
                    zdir * (ScaleMult.y * zSize * scale.z / 2));
                cap.localPosition = pos;
            }

            // The base plate's thickness is left unchanged.
            basePlate.localScale =
                new Vector3(scale.x * ScaleMult.x, basePlate.localScale.y,
                    scale.z * ScaleMult.y);
        }

        [ExecuteAlways]
        public void Update()
        {
            if (xElements == null ||
                zElements == null ||
                endCaps == null ||
                basePlate == null ||
                xElements.Length != 2 ||
                zElements.Length != 2 ||
                endCaps.Length != 4)
                return;


            Scale();
        }
    }
}
