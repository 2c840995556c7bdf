// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.BaseObjectCollection: collects the children and lays them out.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    [ExecuteAlways]
    public abstract class BaseObjectCollection : MonoBehaviour
    {
        public Action<BaseObjectCollection> OnCollectionUpdated { get; set; }

        protected List<ObjectCollectionNode> NodeList { get; } = new List<ObjectCollectionNode>();

        public IReadOnlyList<ObjectCollectionNode> NodeListReadOnly => NodeList;

        [SerializeField]
        private bool ignoreInactiveTransforms = true;

        public bool IgnoreInactiveTransforms
        {
            get => ignoreInactiveTransforms;
            set => ignoreInactiveTransforms = value;
        }

        /// <summary>
        /// Nodes keep the children's order in this stub, unlike MRTK, which can also sort them by
        /// its sort setting before layout.
        /// </summary>
        public virtual void UpdateCollection()
        {
            NodeList.Clear();
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                if (!ignoreInactiveTransforms || child.gameObject.activeSelf)
                {
                    NodeList.Add(new ObjectCollectionNode { Name = child.name, Transform = child });
                }
            }

            LayoutChildren();
            OnCollectionUpdated?.Invoke(this);
        }

        protected abstract void LayoutChildren();
    }
}
