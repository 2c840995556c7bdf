// Stand-in for Unity.Netcode.NetworkVariableBase (Netcode for GameObjects): a value synchronized with its NetworkBehaviour:
// it keeps the value, the permissions and the dirty flag that makes the NetworkManager send its delta at the end of the frame.
using System;

namespace Unity.Netcode
{
    public abstract class NetworkVariableBase : IDisposable
    {
        public const NetworkVariableReadPermission DefaultReadPerm = NetworkVariableReadPermission.Everyone;

        public const NetworkVariableWritePermission DefaultWritePerm = NetworkVariableWritePermission.Server;

        public readonly NetworkVariableReadPermission ReadPerm;

        public readonly NetworkVariableWritePermission WritePerm;

        private protected NetworkBehaviour m_NetworkBehaviour;
        private bool m_IsDirty;

        protected NetworkVariableBase(NetworkVariableReadPermission readPerm = DefaultReadPerm, NetworkVariableWritePermission writePerm = DefaultWritePerm)
        {
            ReadPerm = readPerm;
            WritePerm = writePerm;
        }

        public string Name { get; internal set; }

        public NetworkBehaviour GetBehaviour() => m_NetworkBehaviour;

        public void Initialize(NetworkBehaviour networkBehaviour)
        {
            m_NetworkBehaviour = networkBehaviour;
            OnInitialize();
        }

        public virtual void OnInitialize()
        {
        }

        /// <summary>
        /// Only the flag changes here, whereas in Netcode, marking a variable dirty also queues its
        /// NetworkBehaviour's object for the end-of-frame send.
        /// </summary>
        public virtual void SetDirty(bool isDirty) => m_IsDirty = isDirty;

        public virtual bool IsDirty() => m_IsDirty;

        public virtual void ResetDirty() => m_IsDirty = false;

        public bool CanClientRead(ulong clientId)
        {
            if (m_NetworkBehaviour == null || ReadPerm == NetworkVariableReadPermission.Everyone)
                return true;
            return clientId == NetworkManager.ServerClientId || clientId == m_NetworkBehaviour.OwnerClientId;
        }

        public bool CanClientWrite(ulong clientId)
        {
            if (m_NetworkBehaviour == null)
                return true;
            return WritePerm == NetworkVariableWritePermission.Server
                ? clientId == NetworkManager.ServerClientId
                : clientId == m_NetworkBehaviour.OwnerClientId;
        }

        /// <summary>Whether the local peer may write now: always before spawn, then the server or the owner as WritePerm says.</summary>
        public bool CanWrite
        {
            get
            {
                if (m_NetworkBehaviour == null || !m_NetworkBehaviour.IsSpawned)
                    return true;
                var manager = m_NetworkBehaviour.NetworkManager;
                if (manager == null)
                    return true;
                return WritePerm == NetworkVariableWritePermission.Server ? manager.IsServer : m_NetworkBehaviour.IsOwner;
            }
        }

        protected void CheckWrite()
        {
            if (!CanWrite)
                throw new InvalidOperationException(
                    $"Client is not allowed to write to this NetworkVariable ({Name ?? GetType().Name}): it is {WritePerm}-writable.");
        }

        public abstract void WriteDelta(FastBufferWriter writer);

        public abstract void WriteField(FastBufferWriter writer);

        public abstract void ReadField(FastBufferReader reader);

        public abstract void ReadDelta(FastBufferReader reader, bool keepDirtyDelta);

        public virtual void Dispose()
        {
        }
    }
}
