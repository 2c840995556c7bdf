// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.ScrollingObjectCollection: a scrollable list of tiers of cells.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class ScrollingObjectCollection : MonoBehaviour
    {
        [SerializeField]
        private int cellsPerTier = 1;

        [SerializeField]
        private int tiersPerPage = 3;

        [SerializeField]
        private float cellWidth = 0.032f;

        [SerializeField]
        private float cellHeight = 0.032f;

        public int CellsPerTier
        {
            get => cellsPerTier;
            set => cellsPerTier = Mathf.Max(1, value);
        }

        public int TiersPerPage
        {
            get => tiersPerPage;
            set => tiersPerPage = Mathf.Max(1, value);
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

        /// <summary>Index of the first visible tier.</summary>
        public int FirstVisibleTier { get; private set; }

        public void UpdateContent()
        {
            FirstVisibleTier = Mathf.Clamp(FirstVisibleTier, 0, MaxFirstTier());
        }

        /// <summary>
        /// animateToPosition is ignored in this stub. The first visible tier changes at once and
        /// the callback runs right away, unlike MRTK, which can animate the scroll before calling
        /// back.
        /// </summary>
        public void MoveByTiers(int numberOfTiers, bool animateToPosition = true, System.Action<bool> callback = null)
        {
            FirstVisibleTier = Mathf.Clamp(FirstVisibleTier + numberOfTiers, 0, MaxFirstTier());
            callback?.Invoke(true);
        }

        private int MaxFirstTier()
        {
            int items = 0;
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).gameObject.activeSelf) items++;
            }

            int tiers = Mathf.CeilToInt(items / (float)cellsPerTier);
            return Mathf.Max(0, tiers - tiersPerPage);
        }
    }
}
