// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.BaseMixedRealityLineRenderer: samples a line data provider each frame.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    [ExecuteAlways]
    public abstract class BaseMixedRealityLineRenderer : MonoBehaviour
    {
        [SerializeField]
        protected BaseMixedRealityLineDataProvider lineDataSource;

        [SerializeField]
        [Range(2, 2048)]
        private int lineStepCount = 16;

        [SerializeField]
        private Material lineMaterial = null;

        public BaseMixedRealityLineDataProvider LineDataSource
        {
            get
            {
                if (lineDataSource == null)
                {
                    lineDataSource = GetComponent<BaseMixedRealityLineDataProvider>();
                }

                return lineDataSource;
            }
            set => lineDataSource = value;
        }

        public int LineStepCount
        {
            get => lineStepCount;
            set => lineStepCount = Mathf.Clamp(value, 2, 2048);
        }

        public Material LineMaterial
        {
            get => lineMaterial;
            set => lineMaterial = value;
        }

        /// <summary>The world positions sampled at the last update.</summary>
        public Vector3[] Positions { get; private set; } = System.Array.Empty<Vector3>();

        protected virtual void LateUpdate()
        {
            UpdateLine();
        }

        /// <summary>
        /// This stub only samples Positions at t = i / (n - 1), where 16 steps give 0, 1/15 … 1,
        /// and draws nothing; in MRTK2, UpdateLine is abstract.
        /// </summary>
        protected virtual void UpdateLine()
        {
            BaseMixedRealityLineDataProvider source = LineDataSource;
            if (source == null)
            {
                return;
            }

            if (Positions.Length != lineStepCount)
            {
                Positions = new Vector3[lineStepCount];
            }

            for (int i = 0; i < lineStepCount; i++)
            {
                Positions[i] = source.GetPoint(i / (float)(lineStepCount - 1));
            }
        }
    }
}
