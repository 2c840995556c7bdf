/*
 * Pins chosen transform values of its own GameObject: position and rotation, each in world or
 * local space, and local scale. The values are applied when the inspector validates a change, and
 * on Reset after the current transform is copied into them. They are also applied at whichever
 * lifecycle points MethodInvocationBase is set to call MethodToInvoke. Only the parts whose enable
 * flag is set are written; the others are left untouched.
 */
using System;
using UnityEngine;

namespace UtilityBox
{
    public class FreezeTransformProperty : MethodInvocationBase
    {
        [SerializeField] private TransformProperty _position;
        [SerializeField] private TransformProperty _rotation;
        [SerializeField] private ScaleProperty _scale;

        private Transform _targetTransform;


        /// <summary>
        /// Position and rotation share this type; for rotation, value holds Euler angles in
        /// degrees.
        /// </summary>
        [Serializable]
        public class TransformProperty
        {
            public bool enable;
            public bool isLocal;
            public Vector3 value = Vector3.zero;
        }

        [Serializable]
        public class ScaleProperty
        {
            public bool enable;
            public Vector3 value = Vector3.one;
        }

        void Reset()
        {
            SetInitialValues();
            UpdateProperties();
        }

        /// <summary>
        /// Captures the world position and world Euler angles, which match the default isLocal of
        /// false; a property that already exists is left alone.
        /// </summary>
        private void SetInitialValues()
        {
            if (_position == null)
            {
                _position = new TransformProperty () {value = transform.position};
            }

            if (_rotation == null)
            {
                _rotation = new TransformProperty () {value = transform.eulerAngles};
            }

            if (_scale == null)
            {
                _scale = new ScaleProperty () {value = transform.localScale};
            }
        }

        void OnValidate()
        {
            UpdateProperties();
        }

        private void UpdateProperties()
        {
            GetLocalTransform();

            if (_position.enable)
            {
                if (_position.isLocal)
                {
                    _targetTransform.localPosition = _position.value;
                }
                else
                {
                    _targetTransform.position = _position.value;
                }
            }

            if (_rotation.enable)
            {
                if (_rotation.isLocal)
                {
                    _targetTransform.localEulerAngles = _rotation.value;
                }
                else
                {
                    _targetTransform.eulerAngles = _rotation.value;
                }
            }

            if (_scale.enable)
            {
                _targetTransform.localScale = _scale.value;
            }

        }

        /// <summary>
        /// Caches this object's own Transform on first use.
        /// </summary>
        private void GetLocalTransform()
        {
            if (_targetTransform == null)
            {
                _targetTransform = GetComponent<Transform>();
            }
        }

        /// <summary>
        /// Runs the base behaviour first, then reapplies the frozen values.
        /// </summary>
        protected override void MethodToInvoke()
        {
            base.MethodToInvoke();
            UpdateProperties();
        }
    }
}
