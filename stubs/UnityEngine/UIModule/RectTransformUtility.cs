// Stand-in for Unity's UnityEngine.RectTransformUtility (UI module): screen/world/local conversions for RectTransforms with real math.
namespace UnityEngine
{
    public sealed class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
            => cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);

        public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
            => cam != null ? cam.ScreenPointToRay(screenPos) : new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector2.zero;
            Ray ray = ScreenPointToRay(cam, screenPoint);
            var plane = new Plane(rect.rotation * Vector3.back, rect.position);
            float dist;
            if (!plane.Raycast(ray, out dist))
            {
                // a ray that starts on the plane (overlay canvases) hits at distance 0
                if (System.Math.Abs(plane.GetDistanceToPoint(ray.origin)) > 1e-4f) return false;
                dist = 0;
            }
            worldPoint = ray.GetPoint(dist);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (cam == null)
            {
                localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
                return true;
            }
            if (ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world))
            {
                localPoint = rect.InverseTransformPoint(world);
                return true;
            }
            return false;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
            => ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local) && rect.rect.Contains(local);

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam, Vector4 offset)
            => RectangleContainsScreenPoint(rect, screenPoint, cam);

        public static Vector2 PixelAdjustPoint(Vector2 point, Transform elementTransform, Canvas canvas)
            => new Vector2(Mathf.Round(point.x), Mathf.Round(point.y));

        /// <summary>
        /// Returns the rect unchanged; Unity snaps it to pixels on a pixel-perfect canvas.
        /// </summary>
        public static Rect PixelAdjustRect(RectTransform rectTransform, Canvas canvas) => rectTransform.rect;

        public static Bounds CalculateRelativeRectTransformBounds(Transform trans) => CalculateRelativeRectTransformBounds(trans, trans);

        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            var rects = child.GetComponentsInChildren<RectTransform>(false);
            if (rects.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
            var corners = new Vector3[4];
            Matrix4x4 toLocal = root.worldToLocalMatrix;
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
            foreach (var r in rects)
            {
                r.GetWorldCorners(corners);
                foreach (var c in corners)
                {
                    Vector3 p = toLocal.MultiplyPoint3x4(c);
                    min = Vector3.Min(min, p);
                    max = Vector3.Max(max, p);
                }
            }
            var b = new Bounds();
            b.SetMinMax(min, max);
            return b;
        }

        /// <summary>
        /// recursive is ignored, so children keep their layout, unlike Unity, which flips them too.
        /// </summary>
        public static void FlipLayoutOnAxis(RectTransform rect, int axis, bool keepPositioning, bool recursive)
        {
            if (rect == null) return;
            Vector2 pivot = rect.pivot; pivot[axis] = 1f - pivot[axis]; rect.pivot = pivot;
            if (keepPositioning) return;
            Vector2 ap = rect.anchoredPosition; ap[axis] = -ap[axis]; rect.anchoredPosition = ap;
            Vector2 amin = rect.anchorMin, amax = rect.anchorMax;
            float t = amin[axis]; amin[axis] = 1 - amax[axis]; amax[axis] = 1 - t;
            rect.anchorMin = amin; rect.anchorMax = amax;
        }

        /// <summary>
        /// Empty body: nothing is swapped, unlike Unity, which exchanges the x and y layout values.
        /// </summary>
        public static void FlipLayoutAxes(RectTransform rect, bool keepPositioning, bool recursive) { }
    }
}
