/*
 * Base component for grabbable tools. At Awake it records the tool's local pose and its parent,
 * and Reset releases the grabber and puts the tool back there.
 */
using CalriNia.Assembly.InputFeatures;
using CalriNia.Assembly.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalriNia.Assembly.Tools
{
    public class ToolBase : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// Lets data serialized under the field name _grabber load into this field.
        /// </summary>
        [FormerlySerializedAs("_grabber")]
        [SerializeField]
        protected CustomGrabber _customGrabber;

        #endregion

        #region Properties

        [System.Obsolete("Use the \"" + nameof(_customGrabber) + "\" instead!")]
        protected CustomGrabber _grabber => _customGrabber;

        public MixedRealityPose OriginalLocalPose { get; private set; }
        public Transform OriginalTransform { get; private set; }

        #endregion

        #region Methods

        #region Unity Methods

        protected virtual void Awake()
        {
            Transform toolTransform = transform;
            OriginalLocalPose = toolTransform.GetLocalPoseFromTransform(false);
            // Only the parent is stored; Reset applies the local pose again under it.
            OriginalTransform = toolTransform.parent;
        }

        #endregion

        #region Class Methods

        public virtual void Reset()
        {
            _customGrabber.Reset();

            // A tool that had no parent at Awake is only released, not moved back.
            if (OriginalTransform != null)
            {
                transform.SetParent(OriginalTransform);
                transform.ApplyLocalPoseToTransform(OriginalLocalPose);
            }
        }

        #endregion

        #endregion
    }
}
