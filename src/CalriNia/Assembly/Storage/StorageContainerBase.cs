/*
 * Base for storage container behaviours that exposes a serialized container type, and that in
 * Awake hides the helper child objects listed in the Inspector from the Hierarchy.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Storage.Definitions;
using JetBrains.Annotations;
using UnityEngine;

namespace CalriNia.Assembly.Storage
{
    public class StorageContainerBase : IdentifiableBehaviour
    {
        
        [SerializeField]
        [Tooltip("Move any child objects that are additionally required (e.g. rotated colliders) to this list to hide them in the Hierarchy.\nThe child Colliders will not be previewed anymore if the object is selected.")]
        protected List<GameObject> _hiddenChildren;
        
        [field: SerializeField, UsedImplicitly]
        public StorageContainerType StorageContainerType { get; protected set; }

        /// <summary>
        /// Always false here, so Awake gives every listed child HideInHierarchy and never
        /// HideFlags.None.
        /// </summary>
        protected bool _isInPrefabMode
        {
            get
            {
                return false;
            }
        }

        protected virtual void Awake()
        {
            if (_hiddenChildren?.Any() == true)
            {
                foreach (var child in _hiddenChildren)
                {
                    // Only the hide flag changes; the child stays active and its components keep
                    // working.
                    child.gameObject.hideFlags = _isInPrefabMode ? HideFlags.None : HideFlags.HideInHierarchy;
                }
            }
        }
    }
}
