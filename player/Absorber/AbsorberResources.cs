using _Absorber.Core.Devices.Gimbal;
using _Absorber.Core.Services.Camera;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// The assets the Absorber build keeps in a Resources folder, which the app's ScriptableObject singletons load by type
    /// name: the terrain height sampler (CamHeightData, with its depth conversion shader) and the gimbals' shared
    /// field-of-view buffer (FieldOfViewShaderBuffer).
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
        }
    }
}
