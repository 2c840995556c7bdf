/*
 * A Rigidbody-carrying segment of a wire that exposes its joint, body and grab manipulator, and
 * switches between pinned (kinematic) and free through SetFixed; in the editor it draws a pin icon
 * for fixed parts and a dot for free ones.
 */
using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Manipulation;
using UnityEngine;

namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Core
{
    [RequireComponent(typeof(Rigidbody))]
    public class PhysicsPart : MonoBehaviour
    {
        [SerializeField] 
        private ConfigurableJoint configurableJoint;
        [SerializeField] 
        private Rigidbody mainRigidbody;
        [SerializeField]
        private ObjectManipulatorWithVelocityMultiplier objectManipulator;
        [SerializeField]
        private bool isFixed;

        public ConfigurableJoint ConfigurableJoint => configurableJoint;
        public Rigidbody MainRigidbody => mainRigidbody;
        public ObjectManipulatorWithVelocityMultiplier ObjectManipulator => objectManipulator;
        public bool IsFixed => isFixed;

        public void SetConnectedBody(Rigidbody rigidbody)
        {
            // A null body is ignored, so the joint keeps its previous connection.
            if (rigidbody == null)
            {
                return;
            }
            configurableJoint.connectedBody = rigidbody;
        }

        public void SetFixed(bool state)
        {
            // Only SetFixed pushes the flag to the Rigidbody; a value set in the inspector is not
            // applied to isKinematic by this class.
            isFixed = state;
            ChangeState();
        }

        private void ChangeState()
        {
            mainRigidbody.isKinematic = isFixed;
        }
        
        private void OnDrawGizmos()
        {
            if (isFixed)
            {
                Gizmos.color = Color.red;
                // Icons are looked up by file name; the pin sits 0.02 above the part and the dot
                // 0.01.
                Gizmos.DrawIcon(transform.position + Vector3.up * 0.02f, "office-push-pin.png", false);
            }
            else
            {
                Gizmos.color = Color.black;
                Gizmos.DrawIcon(transform.position + Vector3.up * 0.01f, "new-moon.png", false);
            }
        }
    }
}
