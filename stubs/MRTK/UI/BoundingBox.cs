// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.BoundingBox (the older bounds control): a box with handles around a target;
// keeps its target and active state, draws nothing.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class BoundingBox : MonoBehaviour
    {
        [SerializeField]
        private GameObject targetObject;

        [SerializeField]
        private BoxCollider boundsOverride;

        private bool active;

        public GameObject Target
        {
            get => targetObject != null ? targetObject : gameObject;
            set => targetObject = value;
        }

        public BoxCollider BoundsOverride
        {
            get => boundsOverride;
            set => boundsOverride = value;
        }

        public bool Active
        {
            get => active;
            set => active = value;
        }
    }
}
