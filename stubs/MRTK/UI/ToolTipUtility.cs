// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.ToolTipUtility: the points on a tooltip's content rectangle where its connector may attach, and the choice among them.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public static class ToolTipUtility
    {
        // The fixed attach points, from Center to BottomLeftCorner, in the enum's order.
        private const int FirstFixedPoint = (int)ToolTipAttachPoint.Center;
        private const int FixedPointCount = (int)ToolTipAttachPoint.BottomLeftCorner - FirstFixedPoint + 1;

        /// <summary>
        /// Fills the local positions of the fixed attach points of a content rectangle of the given
        /// size centred on its parent.
        /// </summary>
        public static void GetAttachPointPositions(ref Vector3[] pointsArray, Vector2 localContentSize)
        {
            if (pointsArray == null || pointsArray.Length != FixedPointCount)
                pointsArray = new Vector3[FixedPointCount];

            float x = localContentSize.x / 2f, y = localContentSize.y / 2f;
            pointsArray[Index(ToolTipAttachPoint.Center)] = Vector3.zero;
            pointsArray[Index(ToolTipAttachPoint.TopMiddle)] = new Vector3(0f, y, 0f);
            pointsArray[Index(ToolTipAttachPoint.BottomMiddle)] = new Vector3(0f, -y, 0f);
            pointsArray[Index(ToolTipAttachPoint.RightMiddle)] = new Vector3(x, 0f, 0f);
            pointsArray[Index(ToolTipAttachPoint.LeftMiddle)] = new Vector3(-x, 0f, 0f);
            pointsArray[Index(ToolTipAttachPoint.TopRightCorner)] = new Vector3(x, y, 0f);
            pointsArray[Index(ToolTipAttachPoint.TopLeftCorner)] = new Vector3(-x, y, 0f);
            pointsArray[Index(ToolTipAttachPoint.BottomRightCorner)] = new Vector3(x, -y, 0f);
            pointsArray[Index(ToolTipAttachPoint.BottomLeftCorner)] = new Vector3(-x, -y, 0f);
        }

        /// <summary>
        /// A fixed attach point is returned as it is; the Closest kinds pick, among all points, the
        /// middles or the corners, the one nearest the anchor in world space.
        /// </summary>
        public static Vector3 FindClosestAttachPointToAnchor(Transform anchor, Transform contentParent,
            Vector3[] localAttachPointPositions, ToolTipAttachPoint pivotType)
        {
            if (localAttachPointPositions == null || localAttachPointPositions.Length < FixedPointCount)
                return Vector3.zero;

            if (pivotType >= ToolTipAttachPoint.Center)
                return localAttachPointPositions[Index(pivotType)];

            var best = localAttachPointPositions[Index(ToolTipAttachPoint.Center)];
            var bestDistance = float.MaxValue;
            for (var point = ToolTipAttachPoint.Center; point <= ToolTipAttachPoint.BottomLeftCorner; point++)
            {
                bool isMiddle = point >= ToolTipAttachPoint.TopMiddle && point <= ToolTipAttachPoint.LeftMiddle;
                bool isCorner = point >= ToolTipAttachPoint.TopRightCorner;
                if (pivotType == ToolTipAttachPoint.ClosestMiddle && !isMiddle) continue;
                if (pivotType == ToolTipAttachPoint.ClosestCorner && !isCorner) continue;

                var local = localAttachPointPositions[Index(point)];
                var distance = (contentParent.TransformPoint(local) - anchor.position).sqrMagnitude;
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    best = local;
                }
            }

            return best;
        }

        private static int Index(ToolTipAttachPoint point) => (int)point - FirstFixedPoint;
    }
}
