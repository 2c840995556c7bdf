using System.Linq;
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Builder.Elements.Feedback;
using _Absorber.AppUI.Builder.Elements.Popup;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using Ulink.Runtime;
using _Absorber.AppUI.Builder.Elements.Toggle;
using _Absorber.AppUI.Components.Property.UserPreference;
using _Absorber.AppUI.Controllers.Topbar;
using _Absorber.AppUI.UIBuilder;
using _Absorber.AppUI.UIBuilder._Abstract;
using _Absorber.AppUI.UIBuilder._Common;
using _Absorber.AppUI.UIBuilder.MainView;
using _Absorber.AppUI.Views;
using _Absorber.Core.Utility.EditorUtilities.SerializeInterface;
using Doozy.Runtime.Signals;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UIElements;
using Xunit;

namespace Tests.AbsorberUI
{
    // 018's desktop UI on the UI Toolkit stand-in: builder assets build the tree, their controllers bind
    // while the tree is on a panel, and the controls send the app's Doozy signals.
    [Collection(UiEngineCollection.Name)]
    public class AbsorberUiTests : UiEngineTest
    {
        [Fact]
        public void BuildersBuildTheTreeAndTheirControllersBindWhileOnThePanel()
        {
            var topbar = Builder<TopbarUIBuilder>();
            var microphone = Builder<IconToggleUIBuilder>(new MicrophoneController());
            Children(topbar, microphone);
            Listen(StreamId.DataStream.MuteMicrophone);
            Listen(StreamId.DataStream.UnmuteMicrophone);

            var root = topbar.Build();
            var toggle = root.Q<IconToggle>();
            Assert.NotNull(toggle);
            Assert.IsType<MicrophoneController>(toggle.parent.userData);
            Assert.Empty(Signals); // not bound before it is on a panel

            var document = NewDocument();
            document.rootVisualElement.Add(root);
            // On bind the microphone follows the toggle (off).
            Assert.Equal(new[] { "MuteMicrophone" }, Signals.Select(s => s.stream));

            Submit(toggle);
            Assert.True(toggle.value);
            Assert.Equal("UnmuteMicrophone", Signals.Last().stream);

            // Off the panel the controller is unbound: the toggle no longer drives the microphone.
            root.RemoveFromHierarchy();
            var count = Signals.Count;
            Submit(toggle);
            Assert.False(toggle.value);
            Assert.Equal(count, Signals.Count);
        }

        [Fact]
        public void TheOnlineIconFollowsTheConnectionTheSettingsReportAndTheQrButtonOpensTheOverlayUntilTapped()
        {
            var settings = Scene<ApplicationSettingsManager>("ApplicationSettingsManager");
            var popups = PopupView();
            var bar = new VisualElement();
            var online = new VisualElement();
            new InternetIndicatorController().Initialize(online);
            var qr = new IconButton();
            new QRScanController().Initialize(qr);
            bar.Add(online);
            bar.Add(qr);
            popups.parent.Add(bar);

            var icon = online.Q<FeedbackIcon<ApplicationSettingsManager.OnlineStatus>>();
            Assert.True(icon.ClassListContains(Sprite_Feedback.FeedbackOffline.Class));
            // The connection check reports "connected" (4), then anything else (offline).
            settings.SetOnlineStatus(4);
            Assert.True(icon.ClassListContains(Sprite_Feedback.FeedbackOnline.Class));
            Assert.False(icon.ClassListContains(Sprite_Feedback.FeedbackOffline.Class));
            settings.SetOnlineStatus(0);
            Assert.True(icon.ClassListContains(Sprite_Feedback.FeedbackOffline.Class));

            Click(qr);
            Frames();
            var overlay = popups.Q<QRScanElement>();
            Assert.NotNull(overlay);
            Click(overlay);
            Frames();
            Assert.Null(overlay.panel);
        }

        [Fact]
        public void PanelViewFollowsTheLocaleWithThemeAndDirection()
        {
            var english = Locale.CreateLocale("en");
            var hebrew = Locale.CreateLocale("he");
            LocalizationSettings.SelectedLocale = english;
            try
            {
                var go = new GameObject("Panel");
                go.SetActive(false);
                var document = go.AddComponent<UIDocument>();
                document.panelSettings = ScriptableObject.CreateInstance<PanelSettings>();
                var view = go.AddComponent<PanelView>();
                var ltr = ScriptableObject.CreateInstance<ThemeStyleSheet>();
                var rtl = ScriptableObject.CreateInstance<ThemeStyleSheet>();
                SetField(view, "document", document);
                SetField(view, "ltrTheme", ltr);
                SetField(view, "rtlTheme", rtl);
                go.SetActive(true);

                var root = document.rootVisualElement;
                Assert.Same(ltr, document.panelSettings.themeStyleSheet);
                Assert.Equal(LanguageDirection.LTR, root.languageDirection);
                Assert.True(root.ClassListContains(Style_Variables.Ltr.Class));

                LocalizationSettings.SelectedLocale = hebrew;
                Assert.Same(rtl, document.panelSettings.themeStyleSheet);
                Assert.Equal(LanguageDirection.RTL, root.languageDirection);
                Assert.True(root.ClassListContains(Style_Variables.Rtl.Class));
                Assert.False(root.ClassListContains(Style_Variables.Ltr.Class));

                // Disabled, the view stops following the locale and takes its class off.
                go.SetActive(false);
                LocalizationSettings.SelectedLocale = english;
                Assert.Same(rtl, document.panelSettings.themeStyleSheet);
                Assert.False(root.ClassListContains(Style_Variables.Rtl.Class));
            }
            finally
            {
                LocalizationSettings.SelectedLocale = null;
            }
        }

        [Fact]
        public void UserPreferencesKeepTheFirstDefaultForTheSession()
        {
            var ints = UserPreferenceInts.Instance;
            Assert.Same(ints, UserPreferenceInts.Instance);

            Assert.Equal(3, ints.GetPreference(UserPreferenceIntKey.AssetPalletIndex, 3));
            // The first default was stored: a later, different default does not replace it.
            Assert.Equal(3, ints.GetPreference(UserPreferenceIntKey.AssetPalletIndex, 7));

            ints.SetPreference(UserPreferenceIntKey.AssetPalletIndex, 5);
            Assert.Equal(5, ints.GetPreference(UserPreferenceIntKey.AssetPalletIndex, 7));
        }
    }
}
