using System.IO;
using System.Linq;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.GlobalGUI.Toggles;
using CalriNia.ARES.Input;
using CalriNia.ARES.Runtime.Skybox;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.ARES.Systems.Localization;
using CalriNia.Isar;
using CalriNia.Isar.Native;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using Microsoft.MixedReality.Toolkit.UI;
using Tests.CalriNiaServices;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.XR.Management;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>
    /// The settings window: a tab per category with exposed settings (the last two, AR and VR, offered by the streamed device's
    /// type); a category's tab shows a row per setting with its widget;
    /// a widget's change is the setting's new value until saved - the save button writes the category to the user's settings
    /// file and closes the window, while closing with unsaved changes asks, and "discard" puts the saved values back. The General
    /// tab's language drop-down switches the app's language, which the save keeps; its reset shows the defaults. The VR tab's page
    /// sets the fly mode with its buttons, shows an image of the Skybox folder picked in its drop-down as the surrounding, and sets
    /// the floor's colour and height; its reset puts back its own defaults.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class SettingsWindowTests : System.IDisposable
    {
        private readonly AresAppFixture _app;
        /// <summary>The exceptions the app logs during the test.</summary>
        private readonly System.Collections.Concurrent.ConcurrentQueue<string> _thrown = new System.Collections.Concurrent.ConcurrentQueue<string>();
        public SettingsWindowTests(AresAppFixture app) { _app = app; Application.logMessageReceivedThreaded += OnLog; }
        public void Dispose() => Application.logMessageReceivedThreaded -= OnLog;
        private void OnLog(string condition, string stackTrace, LogType type) { if (type == LogType.Exception) _thrown.Enqueue(condition); }

        // A category of the app's settings with a bool.
        private const string Category = "MultiUser";
        private const string Key = "AutoShareFiles";
        private const string Vr = "VirtualReality";

        private static bool Setting()
        {
            Assert.True(CalnoDex.ApplicationSettingsProvider.TryGetValueFromSettings(Category, Key, out bool value));
            return value;
        }

        /// <summary>The window's tabs, by category (the window keeps their names).</summary>
        private static readonly System.Reflection.FieldInfo Tabs =
            typeof(BaseSettingsWindow<SettingsManager>).GetField("_settingTabs", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        /// <summary>The user's settings file of a category.</summary>
        private static string UserFile(string category) => Path.Combine(CalnoDex.UserManagementService.UserDirectoryPath,
            CalnoDex.UserManagementService.GetCurrentUser().Credentials.UserName, "SettingsUser", category + "Settings.data");

        /// <summary>Opens the window and clicks the category's tab; returns the window.</summary>
        private GameObject OpenOnCategoryTab(SettingsManager settings, string category = Category)
        {
            settings.OpenGUI();
            return ClickTab(_app, settings, category);
        }

        /// <summary>Clicks the open window's tab of the category; returns the window.</summary>
        internal static GameObject ClickTab(AresAppFixture app, SettingsManager settings, string category)
        {
            var window = Object.FindObjectOfType<SettingMenuGUIElement>().gameObject;
            int tab = ((System.Collections.Generic.List<string>)Tabs.GetValue(settings)).IndexOf(category);
            app.Session.Click(window.GetComponentInChildren<SettingsMenuFlatHeader>().ConfigTabs[tab].GetComponentInChildren<Microsoft.MixedReality.Toolkit.UI.Interactable>());
            return window;
        }

        [Fact]
        public void SaveWritesTheChangedSettingAndDiscardOnClosePutsTheSavedValueBack()
        {
            Assert.True(_app.AllServicesInitialized);
            var settings = Object.FindObjectOfType<SettingsManager>();
            Assert.True(_app.Session.WaitUntilInitialized(settings));
            Assert.True(_app.Session.TickUntil(() => settings.IsSettingsInitialized));
            string userFile = UserFile(Category);
            bool before = Setting();
            try
            {
                var window = OpenOnCategoryTab(settings);
                var row = Object.FindObjectsOfType<SettingsBoolGUIType>().Single(w => w.Key == Key);
                Assert.Equal(before, (bool)row.Value);
                Assert.Equal("ConnectionPort", Object.FindObjectsOfType<SettingsIntGUIType>().First().Key);

                row.GetComponentInChildren<CheckmarkToggle>().Toggle();
                Assert.Equal(!before, Setting());
                Assert.True(_app.Session.TickUntil(() => settings.IsDirty, 5));
                _app.Session.Click(window.Button("Save"));
                // (The VR page stores its own values again as the window saves, which marks them changed until the next opening.)
                Assert.True(_app.Session.TickUntil(() => Object.FindObjectOfType<SettingMenuGUIElement>() == null, 10));
                Assert.Contains(Key, File.ReadAllText(userFile));

                // Changed again, then closed: the unsaved-changes question's "discard" puts the saved value back.
                window = OpenOnCategoryTab(settings);
                Object.FindObjectsOfType<SettingsBoolGUIType>().Single(w => w.Key == Key).GetComponentInChildren<CheckmarkToggle>().Toggle();
                Assert.Equal(before, Setting());
                Assert.True(_app.Session.TickUntil(() => settings.IsDirty, 5));
                _app.Session.Click(window.Button("Close"));
                Assert.NotNull(Object.FindObjectOfType<SettingMenuGUIElement>());
                // The question's second button: discard the changes.
                _app.Session.InFrame(settings.CloseButtonNotification.ButtonContainer[1].NotificationCallbackAction);
                Assert.True(_app.Session.TickUntil(() => Setting() == !before && Object.FindObjectOfType<SettingMenuGUIElement>() == null, 10));
            }
            finally
            {
                if (Object.FindObjectOfType<SettingMenuGUIElement>() != null) _app.Session.InFrame(settings.CloseGUI);
                CalnoDex.ApplicationSettingsProvider.TrySetValueToSettings(Category, Key, before, false);
            }
        }

        [Fact]
        public void EveryRowHoldsItsWidgetAndResetOnTheGeneralTabShowsTheDefaults()
        {
            Assert.True(_app.AllServicesInitialized);
            var settings = Object.FindObjectOfType<SettingsManager>();
            Assert.True(_app.Session.WaitUntilInitialized(settings));
            Assert.True(_app.Session.TickUntil(() => settings.IsSettingsInitialized));
            var loader = (IsarXRLoader)XRGeneralSettings.Instance.Manager.activeLoader;
            try
            {
                // A HoloLens 2 streaming as an OpenXR device is offered neither the AR nor the VR tab (the last two, offered by the
                // streamed device's type and model; the VR one is a Meta Quest 3's). Streaming as itself, every tab can be clicked but the
                // VR one. Each tab's rows: a label with its setting's widget.
                var tabs = (System.Collections.Generic.List<string>)Tabs.GetValue(settings);
                System.Collections.Generic.List<string> Enabled(IsarDeviceType type)
                {
                    loader.AcceptRemoteClient("HoloLens 2", new IsarConnectionInfo { remoteDeviceType = type });
                    Assert.True(_app.Session.TickUntil(() => CalnoDex.PlatformProvider.MixedRealityPlatform.RemoteDeviceType == type, 10));
                    settings.OpenGUI();
                    var header = Object.FindObjectOfType<SettingMenuGUIElement>().GetComponentInChildren<SettingsMenuFlatHeader>();
                    return tabs.Where(c => header.ConfigTabs[tabs.IndexOf(c)].GetComponentInChildren<Interactable>().IsEnabled).ToList();
                }
                Assert.Equal(tabs.Take(tabs.Count - 2), Enabled(IsarDeviceType.OpenXR));
                _app.Session.InFrame(settings.CloseGUI);
                var enabled = Enabled(IsarDeviceType.HoloLens2);
                Assert.Equal(tabs.Where(c => c != Vr), enabled);
                foreach (var category in enabled)
                {
                    var window = ClickTab(_app, settings, category);
                    _app.Session.Tick();
                    var page = window.GetComponent<SettingMenuGUIElement>().SettingsItemsParent.Find(category);
                    Assert.All(page.GetComponentsInChildren<SettingsUiRect>(true), row => Assert.True(row.GetComponentInChildren<SettingsValueGUIType>(true) != null, category + ": " + row.name));
                }

                // ShowMainMenu unticked, then reset: the setting and its row are back to the default.
                var general = ClickTab(_app, settings, "General");
                var row = Object.FindObjectsOfType<SettingsBoolGUIType>().Single(w => w.Key == "ShowMainMenu");
                bool Ticked() => row.transform.Find("Toggle/Checkmark").gameObject.activeSelf;
                row.GetComponentInChildren<CheckmarkToggle>().Toggle();
                Assert.False(Ticked());
                _app.Session.Click(general.Button("Reset"));
                // The question's first button: reset.
                _app.Session.InFrame(settings.ResetButtonNotification.ButtonContainer[0].NotificationCallbackAction);
                Assert.True(_app.Session.TickUntil(Ticked, 10));
                Assert.True(CalnoDex.ApplicationSettingsProvider.TryGetValueFromSettings("General", "ShowMainMenu", out bool shown) && shown);
                Assert.Equal("HoloLens 2", Object.FindObjectsOfType<SettingsStringGUIType>().Single(w => w.Key == "StreamSignalingSetting").GetComponentInChildren<TMPro.TMP_InputField>().text);
                _app.Session.Tick();
                Assert.Empty(_thrown);
            }
            finally
            {
                if (Object.FindObjectOfType<SettingMenuGUIElement>() != null) _app.Session.InFrame(settings.CloseGUI);
                loader.AcceptRemoteClient("HoloLens 2", new IsarConnectionInfo());
                _app.Session.TickUntil(() => CalnoDex.PlatformProvider.MixedRealityPlatform.RemoteDeviceType == IsarDeviceType.None, 10);
            }
        }

        [Fact]
        public void TheLanguageDropDownSwitchesTheLanguageAndSaveKeepsIt()
        {
            Assert.True(_app.AllServicesInitialized);
            var settings = Object.FindObjectOfType<SettingsManager>();
            var localization = _app.Session.Container.Resolve<LocalizationToolMediator>();
            Assert.True(_app.Session.WaitUntilInitialized(settings) && _app.Session.WaitUntilInitialized(localization));
            Assert.True(_app.Session.TickUntil(() => settings.IsSettingsInitialized));
            try
            {
                var window = OpenOnCategoryTab(settings, "General");
                _app.Session.Tick();
                var language = Object.FindObjectsOfType<SettingsEnumGUIType>().Single(w => w.Key == "Language");
                Tests.Ares.HandMenuBar.Choose(_app, language.RegularDropdown, "de");
                Assert.Same(LocalizationSettings.AvailableLocales.Locales[1], LocalizationSettings.SelectedLocale);
                // The open list kept the save button off; it is back a moment after the choice.
                Assert.True(_app.Session.TickUntil(() => window.Button("Save").GetComponent<Collider>().enabled, 5));
                _app.Session.Click(window.Button("Save"));
                Assert.True(_app.Session.TickUntil(() => Object.FindObjectOfType<SettingMenuGUIElement>() == null, 10));
                Assert.Equal("1", System.Xml.Linq.XElement.Parse(File.ReadAllText(UserFile("General"))).Element("Language").Attribute("Value").Value);
                Assert.Equal(1, localization.CurrentLanguageIndex);
            }
            finally
            {
                if (Object.FindObjectOfType<SettingMenuGUIElement>() != null) _app.Session.InFrame(settings.CloseGUI);
                _app.Session.InFrame(() => localization.SetLanguage(0, true));
            }
        }

        [Fact]
        public void TheVrPageSetsTheFlyModeTheSurroundingFromTheSkyboxFolderAndTheFloor()
        {
            Assert.True(_app.AllServicesInitialized);
            var settings = Object.FindObjectOfType<SettingsManager>();
            Assert.True(_app.Session.WaitUntilInitialized(settings));
            Assert.True(_app.Session.TickUntil(() => settings.IsSettingsInitialized));
            var navigation = _app.Session.SceneComponent<FlyCameraNavigationMediator>();
            var skybox = _app.Session.SceneComponent<SkyboxMediator>();
            var loader = (IsarXRLoader)XRGeneralSettings.Instance.Manager.activeLoader;
            var flyMode = navigation.CurrentFlyMode;
            string image = Path.Combine(Tests.Ares.SkyboxTests.SkyboxFolder, "hall.png");
            DeviceModel Model() => CalnoDex.PlatformProvider.MixedRealityPlatform.ActiveXRDevice.XRDeviceModel;
            try
            {
                // A VR head-set streams; the user has put an image in the Skybox folder.
                loader.AcceptRemoteClient("Meta Quest 3", new IsarConnectionInfo { remoteDeviceType = IsarDeviceType.OpenXR });
                Assert.True(_app.Session.TickUntil(() => Model() == DeviceModel.MetaQuest3, 10));
                File.WriteAllBytes(image, new Texture2D(4, 2).EncodeToPNG());
                var window = OpenOnCategoryTab(settings, Vr);
                var page = Object.FindObjectOfType<VrCustomSettingsUi>();
                _app.Session.Tick();
                // (The tab, offered for the VR head-set, holds the page alone.)
                Assert.Same(page.GetComponentInParent<SettingsUiRect>(), Assert.Single(window.GetComponent<SettingMenuGUIElement>().SettingsItemsParent.Find(Vr).GetComponentsInChildren<SettingsUiRect>(true)));
                foreach (var (button, mode) in new[] { ("_freeFlyToggleButton", VrFlyMode.FreeFly), ("_horizontalFlyToggleButton", VrFlyMode.HorizontalFly), ("_teleportToggleButton", VrFlyMode.Teleport) })
                {
                    _app.Session.Click(page.transform.Find(button));
                    Assert.Equal(mode, navigation.CurrentFlyMode);
                }

                var surroundings = page.GetComponentInChildren<CanvasRegularDropDown>();
                Assert.True(_app.Session.TickUntil(() => surroundings.RegularDropDownContainer.DropDownItems.Count == 4, 10));
                Tests.Ares.HandMenuBar.Choose(_app, surroundings, "thumbnailLabel");
                Assert.True(_app.Session.TickUntil(() => RenderSettings.skybox == skybox.CustomSkyboxMaterial && skybox.CustomSkyboxMaterial.mainTexture?.width == 4, 10));

                _app.Session.Click(page.gameObject.Button("Color2"));
                Assert.Equal(skybox.Ground.GetComponentInChildren<FloorColorSelectorHandler>(true).GetColorFromIndex(2), skybox.Ground.GetComponent<Renderer>().material.GetColor("_FloorColor"));
                _app.Session.InFrame(() => page.GetComponentInChildren<PinchSlider>().SliderValue = 0.75f);
                Assert.Equal(2f, skybox.Ground.transform.position.y, 3);

                // Reset: the page puts back its defaults - teleport, the first surrounding, the default floor.
                _app.Session.Click(page.transform.Find("_freeFlyToggleButton"));
                _app.Session.Click(window.Button("Reset"));
                _app.Session.InFrame(settings.ResetButtonNotification.ButtonContainer[0].NotificationCallbackAction);
                Assert.Equal(VrFlyMode.Teleport, navigation.CurrentFlyMode);
                Assert.Equal("Skybox 1", RenderSettings.skybox.name);
                Assert.Equal(0f, skybox.Ground.transform.position.y, 3);
                Assert.Equal(skybox.Ground.GetComponentInChildren<FloorColorSelectorHandler>(true).GetColorFromIndex(1), skybox.Ground.GetComponent<Renderer>().material.GetColor("_FloorColor"));
                // The settings' own reset finishes in the background, and the window then refreshes its page.
                _app.Session.TickUntil(() => false, 1);
                Assert.Empty(_thrown);
            }
            finally
            {
                // Closed with "discard": the page puts back the saved fly mode, floor height and colour.
                if (Object.FindObjectOfType<SettingMenuGUIElement>() != null) _app.Session.InFrame(settings.CloseButtonNotification.ButtonContainer[1].NotificationCallbackAction);
                File.Delete(image);
                CalnoDex.ApplicationSettingsProvider.TrySetValueToSettings(Vr, "Surrounding", 0, true);
                loader.AcceptRemoteClient("HoloLens 2", new IsarConnectionInfo());
                _app.Session.TickUntil(() => Model() == DeviceModel.HoloLens_2, 10);
                _app.Session.InFrame(() => { navigation.SetFlyMode(flyMode); navigation.SaveFlyModeSetting(); });
            }
        }
    }
}
