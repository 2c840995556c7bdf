/*
 * Declares the platform provider: it exposes the current XR platform and a unique system id,
 * raises XrPlatformChanged carrying an ICalriNiaXRPlatform, and TryInitializeExternal takes a
 * setup and returns whether initialization succeeded.
 */
using System;
using CalriNia.VeldeLin.Core.Platform;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.Services
{
    public interface ICalriNiaPlatformProvider : IVeldeLinService
    {
        event EventHandler<ICalriNiaXRPlatform> XrPlatformChanged;
        ICalriNiaXRPlatform MixedRealityPlatform { get; }
        ICalriNiaUniqueSystemID UniqueSystemID { get; }

        bool TryInitializeExternal(CalriNiaPlatformInitializationSetup setup);
    }
}
