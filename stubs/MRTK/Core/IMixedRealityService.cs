// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.IMixedRealityService: life cycle of a toolkit service.
using System;

namespace Microsoft.MixedReality.Toolkit
{
    public interface IMixedRealityService : IDisposable
    {
        string Name { get; }

        uint Priority { get; }

        BaseMixedRealityProfile ConfigurationProfile { get; }

        void Initialize();

        void Reset();

        void Enable();

        void Update();

        void LateUpdate();

        void Disable();

        void Destroy();
    }
}
