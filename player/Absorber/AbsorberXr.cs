using _Absorber.Infrastructure.Managers.Absorber;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// The XR client's part of the Absorber scenes (006, 008, 015), which the app's XR role (`-AppMode DeveloperMode`, or a
    /// headset's ARClient) starts in: what the start scene, AbsorberMain and the map prefab hold for it, each built by its
    /// own file. AbsorberMain's XR menus open from the palm-up hand menu.
    /// </summary>
    internal static class AbsorberXr
    {
        /// <summary>The XR layer's content and resources.</summary>
        public static void Register()
        {
            AbsorberBoundingBoxes.Register();
            AbsorberAssetMenu.Register();
            AbsorberUnits.Register();
        }

        public static void AddToStart(AbsorberBootstrapper bootstrapper)
        {
            AbsorberXrCoreServices.AddToStart();
            AbsorberVirtualKeyboard.AddToStart();
            AbsorberLobby.AddToStart();
            AbsorberRemoting.AddToStart(bootstrapper);
        }

        public static void AddToMain()
        {
            AbsorberBoundingBoxes.AddToMain();
            AbsorberAssetMenu.AddToMain();
            AbsorberBatteryWarning.AddToMain();
            AbsorberRssFeeds.AddToMain();
            AbsorberLocationMarkers.AddToMain();
            AbsorberZed.AddToMain();
            AbsorberHandMenu.AddToMain(AbsorberXrSettingsMenu.AddToMain(),
                ("Layers", AbsorberXrLayersMenu.AddToMain()),
                ("Toolbox", AbsorberXrToolbox.AddToMain()),
                ("Placemarks", AbsorberXrPlacemarksMenu.AddToMain()),
                ("Saves", AbsorberXrSaveMenu.AddToMain()),
                ("Simulation", AbsorberXrSimulation.AddToMain()));
        }

        public static void AddToMap(GameObject root, GameObject baseboard)
        {
            AbsorberWeather.AddToMap(root, baseboard);
        }
    }
}
