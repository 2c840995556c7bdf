// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.ToolTipConnector: links a tooltip to its target object.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class ToolTipConnector : MonoBehaviour
    {
        [SerializeField]
        private GameObject target;

        public GameObject Target
        {
            get => target;
            set => target = value;
        }
    }
}
