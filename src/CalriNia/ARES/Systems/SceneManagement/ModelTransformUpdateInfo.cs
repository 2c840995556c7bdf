/*
 * Collects, for one model root transform, the distinct transforms of that model that have changed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class ModelTransformUpdateInfo
    {
        public HashSet<Transform> ChangedTransforms = new HashSet<Transform>();

        public Transform Root;

        /// <summary>
        /// Looked up with GetComponent on each access, and null when Root has no AresModel.
        /// </summary>
        public AresModel AresModel => Root.GetComponent<AresModel>();

        public void AddTransformChange(Transform newTransform)
        {
            if (!ChangedTransforms.Contains(newTransform))
            {
                ChangedTransforms.Add(newTransform);
            }
        }
    }
}
