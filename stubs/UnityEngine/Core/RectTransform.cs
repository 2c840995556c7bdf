// Stand-in for Unity's UnityEngine.RectTransform (core module): anchors, pivot and size over a Transform with the rect arithmetic; no layout system.
using System;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

        public enum Axis { Horizontal = 0, Vertical = 1 }

        public delegate void ReapplyDrivenProperties(RectTransform driven);

        public static event ReapplyDrivenProperties reapplyDrivenProperties;

        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public RectTransform() { }

        Rect ParentRect
        {
            get
            {
                if (parent is RectTransform p) return p.rect;
                return new Rect(0, 0, 0, 0);
            }
        }

        Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                Vector2 a = new Vector2(Mathf.LerpUnclamped(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x), Mathf.LerpUnclamped(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
                return new Vector2(pr.x + pr.width * a.x, pr.y + pr.height * a.y);
            }
        }

        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                Vector2 size = new Vector2(pr.width * (m_AnchorMax.x - m_AnchorMin.x), pr.height * (m_AnchorMax.y - m_AnchorMin.y)) + m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 anchorMin
        {
            get => m_AnchorMin;
            set { Vector2 ap = anchoredPosition; m_AnchorMin = value; anchoredPosition = ap; }
        }

        public Vector2 anchorMax
        {
            get => m_AnchorMax;
            set { Vector2 ap = anchoredPosition; m_AnchorMax = value; anchoredPosition = ap; }
        }

        /// <summary>
        /// Derived here from localPosition and the parent's current rect rather than stored, so
        /// resizing the parent keeps a child's localPosition and shifts its anchoredPosition; Unity
        /// keeps anchoredPosition and moves localPosition instead.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get
            {
                Vector3 lp = localPosition;
                Vector2 r = AnchorReference;
                return new Vector2(lp.x - r.x, lp.y - r.y);
            }
            set
            {
                Vector2 r = AnchorReference;
                Vector3 lp = localPosition;
                localPosition = new Vector3(r.x + value.x, r.y + value.y, lp.z);
            }
        }

        public Vector3 anchoredPosition3D
        {
            get { Vector2 ap = anchoredPosition; return new Vector3(ap.x, ap.y, localPosition.z); }
            set { anchoredPosition = new Vector2(value.x, value.y); Vector3 lp = localPosition; localPosition = new Vector3(lp.x, lp.y, value.z); }
        }

        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            // Changing the size sends no OnRectTransformDimensionsChange message here, while Unity
            // sends one to the components on this object.
            set { Vector2 ap = anchoredPosition; m_SizeDelta = value; anchoredPosition = ap; }
        }

        public Vector2 pivot
        {
            get => m_Pivot;
            set { Vector2 ap = anchoredPosition; m_Pivot = value; anchoredPosition = ap; }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                Vector2 offset = value - (anchoredPosition - Vector2.Scale(sizeDelta, pivot));
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                Vector2 offset = value - (anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot));
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, pivot);
            }
        }

        public Object drivenByObject { get; internal set; }

        public void ForceUpdateRectTransforms() { reapplyDrivenProperties?.Invoke(this); }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements.");
                return;
            }
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.x, r.y, 0f);
            fourCornersArray[1] = new Vector3(r.x, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.y, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
                return;
            }
            GetLocalCorners(fourCornersArray);
            Matrix4x4 m = localToWorldMatrix;
            for (int i = 0; i < 4; i++) fourCornersArray[i] = m.MultiplyPoint(fourCornersArray[i]);
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            float anchorValue = end ? 1 : 0;
            Vector2 min = anchorMin; min[axis] = anchorValue; anchorMin = min;
            Vector2 max = anchorMax; max[axis] = anchorValue; anchorMax = max;
            Vector2 sd = sizeDelta; sd[axis] = size; sizeDelta = sd;
            Vector2 ap = anchoredPosition;
            ap[axis] = end ? -inset - size * (1 - pivot[axis]) : inset + size * pivot[axis];
            anchoredPosition = ap;
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 sd = sizeDelta;
            Rect pr = ParentRect;
            float parentSize = i == 0 ? pr.width : pr.height;
            sd[i] = size - parentSize * (anchorMax[i] - anchorMin[i]);
            sizeDelta = sd;
        }
    }
}
