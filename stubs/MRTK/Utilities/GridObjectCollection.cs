// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.GridObjectCollection: lays the children out on a flat grid.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    public class GridObjectCollection : BaseObjectCollection
    {
        [SerializeField]
        private LayoutOrder layout = LayoutOrder.ColumnThenRow;

        [SerializeField]
        private int columns = 3;

        [SerializeField]
        private int rows = 3;

        [SerializeField]
        private float cellWidth = 0.5f;

        [SerializeField]
        private float cellHeight = 0.5f;

        [SerializeField]
        private float distance = 0f;

        public LayoutOrder Layout
        {
            get => layout;
            set => layout = value;
        }

        public int Columns
        {
            get => columns;
            set => columns = Mathf.Max(1, value);
        }

        public int Rows
        {
            get => rows;
            set => rows = Mathf.Max(1, value);
        }

        public float CellWidth
        {
            get => cellWidth;
            set => cellWidth = value;
        }

        public float CellHeight
        {
            get => cellHeight;
            set => cellHeight = value;
        }

        public float Distance
        {
            get => distance;
            set => distance = value;
        }

        /// <summary>
        /// Children are placed only on a flat plane centered on the parent, at depth distance, and
        /// keep their rotation; unlike MRTK, this stub has no cylinder, sphere or radial surface,
        /// no anchor and no child orientation.
        /// </summary>
        protected override void LayoutChildren()
        {
            int count = NodeList.Count;
            if (count == 0)
            {
                return;
            }

            bool byRows = layout == LayoutOrder.RowThenColumn || layout == LayoutOrder.Vertical;
            int perLine = layout == LayoutOrder.Horizontal ? count : layout == LayoutOrder.Vertical ? count : (byRows ? rows : columns);
            int lines = Mathf.CeilToInt(count / (float)Mathf.Max(1, perLine));
            int cols = byRows ? lines : Mathf.Min(perLine, count);
            int rws = byRows ? Mathf.Min(perLine, count) : lines;
            for (int i = 0; i < count; i++)
            {
                int col = byRows ? i / perLine : i % perLine;
                int row = byRows ? i % perLine : i / perLine;
                float x = (col - (cols - 1) * 0.5f) * cellWidth;
                float y = ((rws - 1) * 0.5f - row) * cellHeight;
                NodeList[i].Transform.localPosition = new Vector3(x, y, distance);
            }
        }
    }
}
