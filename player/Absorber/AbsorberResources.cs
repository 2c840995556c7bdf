using _Absorber.Core.Devices.Gimbal;
using _Absorber.Core.HttpClient.DnsClient;
using _Absorber.Core.Managers.HttpClient;
using _Absorber.Core.Services.Camera;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// The assets the Absorber build keeps in a Resources folder, which the app's ScriptableObject singletons load by type
    /// name: the terrain height sampler (CamHeightData, with its depth conversion shader) and the gimbals' shared
    /// field-of-view buffer (FieldOfViewShaderBuffer), the elevation tiles' RGB decoder (RgbToElevation), and the HTTP client injector with the app's client factory.
    /// </summary>
    public static class AbsorberResources
    {
        public static void Register()
        {
            var camHeight = ScriptableObject.CreateInstance<CamHeightData>();
            camHeight.name = nameof(CamHeightData);
            camHeight.shader = new ComputeShader { name = "DepthToHeight" };
            Resources.Register(nameof(CamHeightData), camHeight);

            var fieldOfView = ScriptableObject.CreateInstance<FieldOfViewShaderBuffer>();
            fieldOfView.name = nameof(FieldOfViewShaderBuffer);
            Resources.Register(nameof(FieldOfViewShaderBuffer), fieldOfView);

            // The elevation PNG decoder (a GPU program whose source is not in the repo): a blank placeholder with its kernels.
            var rgbToElevation = new ComputeShader { name = "RgbToElevation" };
            rgbToElevation.FindKernel("RgbToElevation");
            rgbToElevation.FindKernel("TerrariumToElevation");
            Resources.Register(rgbToElevation.name, rgbToElevation);

            var httpClients = ScriptableObject.CreateInstance<AbsHttpClientInjector>();
            AbsorberScenes.Set(httpClients, "_defaultFactory", new DnsHttpClientFactory());
            Resources.Register(nameof(AbsHttpClientInjector), httpClients);
        }
    }
}
