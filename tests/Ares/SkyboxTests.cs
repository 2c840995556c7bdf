using CalriNia.ARES.Runtime.Skybox;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.VeldeLin.Core.Application;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// The VR surroundings: the skybox mediator of the running app hides the floor while no OpenXR device streams; the
    /// surrounding setting picks a built-in skybox material and shows the floor; a user-image surrounding with no image in the
    /// Skybox folder falls back to the first built-in skybox, an image put there is shown; the floor takes the palette colour the setting names.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class SkyboxTests
    {
        /// <summary>The user images' folder (Calrinia Space's Skybox folder, which the skybox loader makes).</summary>
        internal static string SkyboxFolder => System.IO.Path.Combine(
            new CalriNia.Services.FileIOService.CalriNiaDirectory(@"root\knownfolders\3d objects\Calrinia Space\").FullSystemPath, "Skybox");

        private readonly AresAppFixture _app;
        public SkyboxTests(AresAppFixture app) => _app = app;

        [Fact]
        public void TheSurroundingSettingPicksTheSkyboxAndTheFloorTakesTheSettingsColour()
        {
            Assert.True(_app.AllServicesInitialized);
            var skybox = _app.Session.SceneComponent<SkyboxMediator>();
            Assert.True(_app.Session.TickUntil(() => skybox.SkyboxLoader != null, 10));
            Assert.False(skybox.Ground.gameObject.activeSelf);
            var settings = CalnoDex.ApplicationSettingsProvider;
            string vr = SettingCategory.VirtualReality.Id;

            try
            {
                // A built-in surrounding: its material, with the floor under it.
                Assert.True(settings.TrySetValueToSettings(vr, SettingCategory.VirtualReality.SKYBOX_KEY, 1, true));
                skybox.SetSkyboxFromPersistentData();
                Assert.Equal("Skybox 2", RenderSettings.skybox.name);
                Assert.True(skybox.Ground.gameObject.activeSelf);

                // The first user image: with no image in the Skybox folder the first built-in surrounding replaces the custom
                // material (the loader may finish before or after the call returns).
                settings.TrySetValueToSettings(vr, SettingCategory.VirtualReality.SKYBOX_KEY, 3, true);
                skybox.SetSkyboxFromPersistentData();
                Assert.True(_app.Session.TickUntil(() => RenderSettings.skybox != skybox.CustomSkyboxMaterial, 10));
                Assert.Equal("Skybox 1", RenderSettings.skybox.name);
                // An image put in the Skybox folder becomes the first user image: the custom material shows it.
                var image = new Texture2D(4, 2);
                System.IO.File.WriteAllBytes(System.IO.Path.Combine(SkyboxFolder, "hall.png"), image.EncodeToPNG());
                skybox.SetSkyboxFromPersistentData();
                Assert.True(_app.Session.TickUntil(() => skybox.CustomSkyboxMaterial.mainTexture != null, 10));
                Assert.Same(skybox.CustomSkyboxMaterial, RenderSettings.skybox);
                Assert.Equal(4, skybox.CustomSkyboxMaterial.mainTexture.width);

                settings.TrySetValueToSettings(vr, SettingCategory.VirtualReality.SKYBOX_GROUND_UI_SELECTED_COLOR, 2, true);
                skybox.Ground.SetFloorColorBySetting();
                Assert.Equal(skybox.Ground.GetComponentInChildren<FloorColorSelectorHandler>(true).GetColorFromIndex(2), skybox.Ground.GetComponent<Renderer>().material.GetColor("_FloorColor"));
            }
            finally
            {
                System.IO.File.Delete(System.IO.Path.Combine(SkyboxFolder, "hall.png"));
                settings.TrySetValueToSettings(vr, SettingCategory.VirtualReality.SKYBOX_KEY, 0, true);
                skybox.SetSkyboxForXrDevice();
            }
        }
    }
}
