// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.MixedRealityLineRenderer: draws a line data provider with a LineRenderer
// (the points are computed; nothing is drawn).
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    public class MixedRealityLineRenderer : BaseMixedRealityLineRenderer
    {
        protected override void UpdateLine()
        {
            base.UpdateLine();
        }
    }
}
