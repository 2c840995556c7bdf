/*
 * Extends the toolkit's ObjectManipulator so that whenever a drag event changes the host's
 * Rigidbody velocity, the new velocity is multiplied by _velocityMultiplier (default 20).
 */
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Manipulation
{
    public class ObjectManipulatorWithVelocityMultiplier : ObjectManipulator
    {
        [SerializeField] private float _velocityMultiplier = 20;

        private Rigidbody _rigidbody;

        protected override void Start()
        {
            base.Start();
            _rigidbody = HostTransform.GetComponent<Rigidbody>();
        }

        public override void OnPointerDragged(MixedRealityPointerEventData eventData)
        {
            Vector3 velocityBeforeDrag = _rigidbody.velocity;
            base.OnPointerDragged(eventData);

            // Uses Unity's approximate Vector3 equality, so changes within its tolerance are left
            // unscaled.
            if (velocityBeforeDrag != _rigidbody.velocity)
            {
                _rigidbody.velocity *= _velocityMultiplier;
            }
        }
    }
}
