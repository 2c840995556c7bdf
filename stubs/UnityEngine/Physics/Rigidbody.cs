// Stand-in for Unity's UnityEngine.Rigidbody (physics module): body settings and velocities kept as data; forces are integrated by nothing (no simulation), Move* set the pose.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 linearVelocity { get => velocity; set => velocity = value; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float linearDamping { get => drag; set => drag = value; }
        public float angularDamping { get => angularDrag; set => angularDrag = value; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool freezeRotation { get; set; }
        public bool detectCollisions { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public Vector3 centerOfMass { get; set; }
        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);
        public Vector3 inertiaTensor { get; set; } = Vector3.one;
        public float maxAngularVelocity { get; set; } = 7f;
        public float maxDepenetrationVelocity { get; set; } = 1e32f;
        public float sleepThreshold { get; set; } = 0.005f;
        public int solverIterations { get; set; } = 6;
        bool m_Sleeping;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;
        public void Move(Vector3 position, Quaternion rotation) => transform.SetPositionAndRotation(position, rotation);

        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        public void AddForce(float x, float y, float z) => AddForce(new Vector3(x, y, z), ForceMode.Force);
        public void AddForce(float x, float y, float z, ForceMode mode) => AddForce(new Vector3(x, y, z), mode);

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.VelocityChange: velocity += force; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                default: velocity += force / mass * Time.fixedDeltaTime; break;
            }
        }

        public void AddRelativeForce(Vector3 force) => AddForce(transform.TransformDirection(force));
        public void AddRelativeForce(Vector3 force, ForceMode mode) => AddForce(transform.TransformDirection(force), mode);
        /// <summary>
        /// The torque and explosion methods do nothing in this stub, whereas Unity changes the
        /// body's angular velocity or pushes it away from the explosion centre.
        /// </summary>
        public void AddTorque(Vector3 torque) { }
        public void AddTorque(Vector3 torque, ForceMode mode) { }
        public void AddRelativeTorque(Vector3 torque) { }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode) { }
        /// <summary>
        /// The position is ignored, so unlike Unity an off-centre force adds no torque and only the
        /// linear velocity changes.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position) => AddForce(force);
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) => AddForce(force, mode);
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) { }

        public Vector3 GetPointVelocity(Vector3 worldPoint) => velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass);
        public Vector3 GetRelativePointVelocity(Vector3 relativePoint) => GetPointVelocity(transform.TransformPoint(relativePoint));
        /// <summary>
        /// Returns the given point unchanged, where Unity gives the closest point on the bounding
        /// box of the body's attached colliders.
        /// </summary>
        public Vector3 ClosestPointOnBounds(Vector3 position) => position;

        public void Sleep() => m_Sleeping = true;
        public void WakeUp() => m_Sleeping = false;
        public bool IsSleeping() => m_Sleeping;
        public void ResetCenterOfMass() => centerOfMass = Vector3.zero;
        public void ResetInertiaTensor() => inertiaTensor = Vector3.one;
    }
}
