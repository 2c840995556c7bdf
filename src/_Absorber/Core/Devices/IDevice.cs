/*
 * Device contract marked obsolete, so each use raises a compiler warning; implementers must also
 * be disposable.
 */
using System;

namespace _Absorber.Core.Devices
{
    [Obsolete]
    public interface IDevice : IDisposable
    {
        string DeviceId { get; set; }

        string GetDeviceName();
        void Init();
    }
    
    
}
