// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.BaseControllerPointer: a pointer component that follows its GameObject;
// what it hits is set by the host through Result (no raycasting).
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public abstract class BaseControllerPointer : MonoBehaviour, IMixedRealityPointer
    {
        private static uint nextPointerId = 1;
        private uint pointerId;
        private string pointerName;

        public virtual IMixedRealityController Controller { get; set; }

        /// <summary>
        /// Ids come from this stub's own static counter, starting at 1; MRTK draws pointer ids from
        /// the focus provider.
        /// </summary>
        public uint PointerId => pointerId != 0 ? pointerId : pointerId = nextPointerId++;

        public string PointerName
        {
            get => string.IsNullOrEmpty(pointerName) ? gameObject.name : pointerName;
            set => pointerName = value;
        }

        public virtual IMixedRealityInputSource InputSourceParent => Controller?.InputSource;

        public IMixedRealityCursor BaseCursor { get; set; }

        public virtual bool IsInteractionEnabled => IsActive && isActiveAndEnabled;

        public bool IsActive { get; set; } = true;

        public bool IsFocusLocked { get; set; }

        public IPointerResult Result { get; set; } = new PointerResult();

        public virtual Vector3 Position => transform.position;

        public virtual Quaternion Rotation => transform.rotation;

        public virtual void Reset()
        {
            Controller = null;
            BaseCursor = null;
            IsActive = false;
            IsFocusLocked = false;
        }

        public new bool Equals(object x, object y)
        {
            return x is IMixedRealityPointer a && y is IMixedRealityPointer b && a.PointerId == b.PointerId && a.PointerName == b.PointerName;
        }

        public int GetHashCode(object obj) => obj is IMixedRealityPointer p ? (int)p.PointerId : 0;
    }
}
