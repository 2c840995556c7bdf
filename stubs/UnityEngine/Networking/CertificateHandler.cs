// Stand-in for Unity's UnityEngine.Networking.CertificateHandler (web request module): custom certificate check hook (requests here only reach loopback).
using System;

namespace UnityEngine.Networking
{
    public class CertificateHandler : IDisposable
    {
        protected internal virtual bool ValidateCertificate(byte[] certificateData) => false;

        public void Dispose() { }
    }
}
