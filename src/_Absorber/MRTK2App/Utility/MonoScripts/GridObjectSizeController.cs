/*
 * Resizes a target transform to span one row of an MRTK grid each time the grid lays itself out,
 * and moves an optional anchor to that row's left edge. It runs in edit mode too. It subscribes in
 * Awake only when both the target and the grid are assigned.
 */
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace _Absorber.MRTK2App.Utility.MonoScripts
{
    [AbsLog]
    [ExecuteAlways]
    [RequireComponent(typeof(GridObjectCollection))]
    public class GridObjectSizeController : MonoBehaviour
    {
        [SerializeField] private Transform targetTransform;
        [SerializeField] private GridObjectCollection gridCollection;
        [SerializeField] private Transform topLeftAnchor;

        private void Awake()
        {
            if (targetTransform == null || gridCollection == null)
                return;

            gridCollection.OnCollectionUpdated += UpdateSize;
        }

        private void UpdateSize(BaseObjectCollection collection)
        {
            if (targetTransform == null || gridCollection == null)
                return;

            var itemCount = gridCollection.NodeListReadOnly.Count;
            // The item count is clamped to 1–99, so an empty grid still gets one cell; for
            // example, 4 items at CellWidth 0.1 give a width of 0.4.
            var width = gridCollection.CellWidth * Mathf.Clamp(itemCount, 1, 99);

            // Height is also CellWidth, so the row is one cell tall and its cells are square.
            targetTransform.localScale = new Vector3(width, gridCollection.CellWidth, 1);

            if (topLeftAnchor == null)
                return;

            var pos = topLeftAnchor.localPosition;
            // Half the width to the left: a width of 0.4 puts x at -0.2, and y and z keep their
            // values.
            pos.x = -width / 2;

            topLeftAnchor.localPosition = pos;
        }
    }
}
