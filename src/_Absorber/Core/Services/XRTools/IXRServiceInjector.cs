using Cysharp.Threading.Tasks;

namespace _Absorber.Core.Services.XRTools
{
    /// <summary>
    /// Starts and stops the XR stack (for example MRTK) for the AR client: initialised once at
    /// start in AR mode, then enabled and disabled as the client switches between XR and UI.
    /// </summary>
    public interface IXRServiceInjector
    {
        bool IsInitialized { get; }

        UniTask InitializeXR();

        void EnableXR();

        void DisableXR();
    }
}
