// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.NearInteractionTouchable: marks a surface touchable by a poke pointer.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public class NearInteractionTouchable : MonoBehaviour
    {
        [SerializeField]
        private Vector3 localForward = Vector3.forward;

        [SerializeField]
        private Vector3 localUp = Vector3.up;

        [SerializeField]
        private Vector3 localCenter = Vector3.zero;

        [SerializeField]
        private Vector2 bounds = Vector2.zero;

        public Vector3 LocalForward => localForward;

        public Vector3 LocalUp => localUp;

        public Vector3 LocalCenter => localCenter;

        public Vector2 Bounds => bounds;

        public void SetLocalForward(Vector3 newLocalForward) => localForward = newLocalForward;

        public void SetLocalUp(Vector3 newLocalUp) => localUp = newLocalUp;

        public void SetLocalCenter(Vector3 newLocalCenter) => localCenter = newLocalCenter;

        public void SetBounds(Vector2 newBounds) => bounds = newBounds;

        public BoxCollider TouchableCollider { get; private set; }

        public void SetTouchableCollider(BoxCollider newCollider)
        {
            TouchableCollider = newCollider;
            if (newCollider != null)
            {
                bounds = new Vector2(newCollider.size.x, newCollider.size.y);
                localCenter = newCollider.center - new Vector3(0, 0, newCollider.size.z * 0.5f);
            }
        }
    }
}
