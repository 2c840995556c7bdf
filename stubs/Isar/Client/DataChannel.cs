// Stand-in for the Isar remote-rendering SDK's CalriNia.Isar.DataChannel (streaming SDK): a custom message channel to a streaming client; no client connects here.
using System;

namespace CalriNia.Isar
{
    public abstract class DataChannel
    {
        public bool IsConnected { get; private set; }

        public event Action<bool> ConnectedChanged;

        protected virtual void OnConnectedChanged(bool connected)
        {
            IsConnected = connected;
            ConnectedChanged?.Invoke(connected);
        }

        protected abstract void OnDataReceived(byte[] data);
    }
}
