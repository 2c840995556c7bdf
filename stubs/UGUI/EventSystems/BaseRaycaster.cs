// Stand-in for Unity's UnityEngine.EventSystems.BaseRaycaster (uGUI): finds the objects under a pointer; enabled raycasters are asked by EventSystem.RaycastAll.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
        internal static readonly List<BaseRaycaster> s_Raycasters = new List<BaseRaycaster>();

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        public abstract Camera eventCamera { get; }

        public virtual int sortOrderPriority => int.MinValue;

        public virtual int renderOrderPriority => int.MinValue;

        /// <summary>
        /// Always this object, while uGUI returns the outermost raycaster among its parents.
        /// </summary>
        public BaseRaycaster rootRaycaster => this;

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Raycasters.Contains(this))
                s_Raycasters.Add(this);
        }

        protected override void OnDisable()
        {
            s_Raycasters.Remove(this);
            base.OnDisable();
        }

        public override string ToString() => "Name: " + gameObject + "\neventCamera: " + eventCamera + "\nsortOrderPriority: " + sortOrderPriority + "\nrenderOrderPriority: " + renderOrderPriority;
    }
}
