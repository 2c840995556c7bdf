using _Absorber.AppUI.Map;
using _Absorber.Infrastructure.Viewer.InputTypes;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// UIClientScene's map input: 018's UIClientInputManager, which steers the main camera and the shared map with 001's
    /// shell camera (the camera asset's shells: 0.5 m over a 1 m square inside, 2 m over 2 m outside).
    /// </summary>
    public static class AbsorberMapInput
    {
        public static void Populate()
        {
            var input = new GameObject("UIClientInputManager");
            input.SetActive(false);
            var manager = input.AddComponent<UIClientInputManager>();
            AbsorberScenes.Set(manager, "cameraSettings", new ShellBasedCameraSettings
            {
                innerShell = new ShellData { height = 0.5f, size = 1f },
                outerShell = new ShellData { height = 2f, size = 2f }
            });
            input.SetActive(true);
        }
    }
}
