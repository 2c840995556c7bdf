/*
 * Computes the mean and the per-axis median of point sets, and zeroes NaN components in place. The
 * IEnumerable overload of Average converts the sequence with ToReadOnlyCollection and uses the
 * collection overload.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.MixedReality.Toolkit;
using UnityEngine;

namespace CalriNia.VeldeLin.Utilities.TypeUtils
{
    public static class Vector3Extensions
    {
    #region Public Methods
        /// <summary>
        /// This method computes the average position for a collection of points.
        /// </summary>
        public static Vector3 Average(this IEnumerable<Vector3> vectors)
        {
            return Average(vectors.ToReadOnlyCollection());
        }

        /// <summary>
        /// This method computes the average position for a collection of points.
        /// </summary>
        public static Vector3 Average(this IReadOnlyCollection<Vector3> vectors)
        {
            switch (vectors.Count)
            {
                // An empty set logs a warning and yields the origin; a single element is returned
                // as is.
                case 0:
                    Debug.LogWarning("Empty List!");
                    return Vector3.zero;
                case 1:
                    return Enumerable.ElementAt(vectors, 0);

                default:
                    // Example: (0,0,0), (2,4,0) and (4,2,6) sum to (6,6,6), and dividing by 3
                    // gives (2,2,2).
                    return vectors.Aggregate(Vector3.zero, (current, vector) => current + vector) / vectors.Count;
            }

        }
        /// <summary>
        /// This method computes the median position for a collection of points.
        /// </summary>
        public static Vector3 Median(this IReadOnlyCollection<Vector3> vectors)
        {
            int count = vectors.Count;

            switch (count)
            {
                case 0:
                    return Vector3.zero;
                case 1:
                    return Enumerable.ElementAt(vectors, 0);
            }

            // Each axis is sorted separately, so the result can combine coordinates from different
            // points and need not be one of the inputs. An empty set returns the origin without
            // the warning that Average logs.
            int middleIndex = vectors.Count / 2;

            float[] xElements = vectors.Select(n => n.x).OrderBy(x => x).ToArray();
            float[] yElements = vectors.Select(v => v.y).OrderBy(y => y).ToArray();
            float[] zElements = vectors.Select(v => v.z).OrderBy(z => z).ToArray();

            if (count % 2 != 0)
            {
                return new Vector3(xElements[middleIndex], yElements[middleIndex], zElements[middleIndex]);
            }

            // Even counts average the two middle values. For example, x values 4, 1, 3, 2 sort to
            // 1, 2, 3, 4, middleIndex is 2, and (2 + 3) / 2 gives 2.5.
            var sumXElements = xElements[middleIndex] + xElements[middleIndex - 1];
            var sumYElements = yElements[middleIndex] + yElements[middleIndex - 1];
            var sumZElements = zElements[middleIndex] + zElements[middleIndex - 1];
            return new Vector3(sumXElements, sumYElements, sumZElements) / 2;
        }

        /// <summary>
        /// Takes the vector by ref, so the caller's own variable is changed.
        /// </summary>
        public static void FixNaNToZero(this ref Vector3 vector)
        {
            vector.x = vector.x.FixNaNToZero();
            vector.y = vector.y.FixNaNToZero();
            vector.z = vector.z.FixNaNToZero();
        }
    #endregion
    }
}
