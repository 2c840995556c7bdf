/*
 * Tears down a networked session. It marks the scene unloaded and unloads the AbsorberMain scene
 * if it is loaded. It then calls CleanUp on every scene MonoBehaviour that implements
 * ISessionComponent, and finally raises a ClientModeChanged UI event switching back to ARClient
 * mode.
 */
using System.Linq;
using System.Threading.Tasks;
using _Absorber.Core.Config;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Managers.Scene;
using _Absorber.Core.Managers.Session;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

namespace _Absorber.Core.Extensions.Scene
{
    public static class SceneNetworkExtensions
    {
        /// <summary>
        /// Being async void, callers cannot await its completion or catch its exceptions; the
        /// component search starts at least 100 ms after the unload wait ends.
        /// </summary>
        public static async void DisconnectCleanup()
        {
            //Just in case
            SceneState.IsSceneLoaded = false;
            
            
            
            await DisconnectCleanupTask("AbsorberMain");

            await Task.Delay(100);

            var sessionComponents = Object.FindObjectsByType<MonoBehaviour>(FindObjectsSortMode.None).OfType<ISessionComponent>()
                .ToArray();

            foreach (var comp in sessionComponents)
            {
                comp.CleanUp();
            }

            AbsorberUIEventHandler.Instance.InvokeEvent(EventUIType.ClientModeChanged, ApplicationMode.ARClient);
        }

        /// <summary>
        /// Returns at once when the scene is not loaded; otherwise it polls unload progress every
        /// 100 ms until it reaches 0.9, then re-enables scene activation.
        /// </summary>
        private static async Task DisconnectCleanupTask(string sceneName)
        {
            if (!SceneManager.GetSceneByName(sceneName).isLoaded)
            {
                return;
            }

            var op = SceneManager.UnloadSceneAsync(sceneName);
            op.allowSceneActivation = false;
            SceneState.IsSceneLoaded = false;
            while (true)
            {
                if (op.progress >= 0.90f)
                {
                    break;
                }
                await Task.Delay(100);
            }
            op.allowSceneActivation = true;
        }
    }
}
