// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.ToolTip: a text tooltip with a content parent and an optional connector.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.UI
{
    /// <summary>
    /// This stub only stores settings; MRTK2's ToolTip also lays out its label and connector each
    /// frame.
    /// </summary>
    public class ToolTip : MonoBehaviour
    {
        [SerializeField]
        private string toolTipText = "New Tooltip";

        [SerializeField]
        private bool showConnector = true;

        [SerializeField]
        private int fontSize = 30;

        [SerializeField]
        private GameObject contentParent = null;

        public string ToolTipText
        {
            get => toolTipText;
            set => toolTipText = value;
        }

        public bool ShowConnector
        {
            get => showConnector;
            set => showConnector = value;
        }

        public int FontSize
        {
            get => fontSize;
            set => fontSize = value;
        }

        public Transform ContentParentTransform => contentParent != null ? contentParent.transform : transform;
    }
}
