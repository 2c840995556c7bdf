// Stand-in for Unity.Netcode.Components.NetworkTransform (Netcode for GameObjects): the transform's synchronization settings
// and SetState/Teleport, which move the transform on the peer that has authority; the state is not sent to the other
// processes (no object of the player's scenes carries a NetworkTransform).
using UnityEngine;

namespace Unity.Netcode.Components
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Netcode/Network Transform")]
    public class NetworkTransform : NetworkBehaviour
    {
        public bool SyncPositionX = true;
        public bool SyncPositionY = true;
        public bool SyncPositionZ = true;
        public bool SyncRotAngleX = true;
        public bool SyncRotAngleY = true;
        public bool SyncRotAngleZ = true;
        public bool SyncScaleX = true;
        public bool SyncScaleY = true;
        public bool SyncScaleZ = true;
        public float PositionThreshold = 0.001f;
        public float RotAngleThreshold = 0.01f;
        public float ScaleThreshold = 0.01f;
        public bool UseQuaternionSynchronization;
        public bool UseQuaternionCompression;
        public bool UseHalfFloatPrecision;
        public bool InLocalSpace;
        public bool Interpolate = true;
        public bool SlerpPosition;

        public bool IsServerAuthoritative() => OnIsServerAuthoritative();

        protected virtual bool OnIsServerAuthoritative() => true;

        /// <summary>Whether this peer may move the transform: the server, or the owner when the transform is owner-authoritative.</summary>
        public bool CanCommitToTransform => IsServerAuthoritative() ? IsServer : IsOwner;

        public Vector3 GetSpaceRelativePosition(bool getCurrentState = false) => InLocalSpace ? transform.localPosition : transform.position;

        public Quaternion GetSpaceRelativeRotation(bool getCurrentState = false) => InLocalSpace ? transform.localRotation : transform.rotation;

        public Vector3 GetScale(bool getCurrentState = false) => transform.localScale;

        public void SetState(Vector3? posIn = null, Quaternion? rotIn = null, Vector3? scaleIn = null, bool teleportDisabled = true)
        {
            if (!IsSpawned || !CanCommitToTransform)
                return;
            if (posIn.HasValue)
            {
                if (InLocalSpace)
                    transform.localPosition = posIn.Value;
                else
                    transform.position = posIn.Value;
            }
            if (rotIn.HasValue)
            {
                if (InLocalSpace)
                    transform.localRotation = rotIn.Value;
                else
                    transform.rotation = rotIn.Value;
            }
            if (scaleIn.HasValue)
                transform.localScale = scaleIn.Value;
        }

        public void Teleport(Vector3 newPosition, Quaternion newRotation, Vector3 newScale) => SetState(newPosition, newRotation, newScale, false);
    }
}
