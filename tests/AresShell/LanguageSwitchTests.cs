using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.ARES.Systems.Localization;
using CalriNia.VeldeLin.Core.Application;
using Tests.CalriNiaServices;
using UnityEngine.Localization.Settings;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>
    /// The language switch: a language picked outside the settings window (the streaming overlay's language buttons) selects
    /// its locale and is stored as the General language setting; one picked in the open settings window (its language
    /// drop-down) goes back to the previous language when the window's changes are discarded.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class LanguageSwitchTests
    {
        private readonly AresAppFixture _app;
        public LanguageSwitchTests(AresAppFixture app) => _app = app;

        [Fact]
        public void PickedLanguageSelectsItsLocaleAndDiscardedWindowChangesRestoreThePreviousOne()
        {
            Assert.True(_app.AllServicesInitialized);
            var localization = _app.Session.Container.Resolve<LocalizationToolMediator>();
            var settings = _app.Session.Container.Resolve<SettingsManager>();
            Assert.True(_app.Session.WaitUntilInitialized(localization));
            Assert.True(_app.Session.TickUntil(() => settings.IsSettingsInitialized));
            var locales = LocalizationSettings.AvailableLocales.Locales;
            Assert.True(locales.Count >= 2);
            int reported = -1;
            localization.LocalizationInitialized += index => reported = index;
            try
            {
                _app.Session.InFrame(() => localization.SetLanguage(1, true));
                Assert.Same(locales[1], LocalizationSettings.SelectedLocale);
                Assert.Equal(1, reported);
                Assert.True(CalnoDex.ApplicationSettingsProvider.TryGetValueFromSettings("General", "Language", out int stored));
                Assert.Equal(1, stored);

                // In the settings window: picked, then the window closed with "discard".
                _app.Session.InFrame(settings.OpenGUI);
                _app.Session.InFrame(() => localization.SetLanguage(0, false));
                Assert.Same(locales[0], LocalizationSettings.SelectedLocale);
                settings.IsDirty = true;
                _app.Session.InFrame(settings.CloseButtonNotification.ButtonContainer[1].NotificationCallbackAction);
                Assert.Same(locales[1], LocalizationSettings.SelectedLocale);
                Assert.Equal(1, localization.CurrentLanguageIndex);
            }
            finally
            {
                _app.Session.InFrame(() => localization.SetLanguage(0, true));
            }
        }
    }
}
