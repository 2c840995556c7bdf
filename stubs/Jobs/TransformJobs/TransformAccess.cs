// Stand-in for UnityEngine.Jobs.TransformAccess (Unity engine): a job's view of one transform; reads and writes go to the Transform itself.
using UnityEngine;

namespace UnityEngine.Jobs
{
    public struct TransformAccess
    {
        private readonly Transform m_Transform;

        internal TransformAccess(Transform transform)
        {
            m_Transform = transform;
        }

        /// <summary>False for an empty slot or a destroyed transform.</summary>
        public bool isValid => m_Transform != null;

        public Vector3 position
        {
            get => m_Transform.position;
            set => m_Transform.position = value;
        }

        public Quaternion rotation
        {
            get => m_Transform.rotation;
            set => m_Transform.rotation = value;
        }

        public Vector3 localPosition
        {
            get => m_Transform.localPosition;
            set => m_Transform.localPosition = value;
        }

        public Quaternion localRotation
        {
            get => m_Transform.localRotation;
            set => m_Transform.localRotation = value;
        }

        public Vector3 localScale
        {
            get => m_Transform.localScale;
            set => m_Transform.localScale = value;
        }

        public Matrix4x4 localToWorldMatrix => m_Transform.localToWorldMatrix;

        public Matrix4x4 worldToLocalMatrix => m_Transform.worldToLocalMatrix;

        public void GetPositionAndRotation(out Vector3 position, out Quaternion rotation)
        {
            position = m_Transform.position;
            rotation = m_Transform.rotation;
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation) => m_Transform.SetPositionAndRotation(position, rotation);

        public void GetLocalPositionAndRotation(out Vector3 localPosition, out Quaternion localRotation)
        {
            localPosition = m_Transform.localPosition;
            localRotation = m_Transform.localRotation;
        }

        public void SetLocalPositionAndRotation(Vector3 localPosition, Quaternion localRotation)
        {
            m_Transform.localPosition = localPosition;
            m_Transform.localRotation = localRotation;
        }
    }
}
