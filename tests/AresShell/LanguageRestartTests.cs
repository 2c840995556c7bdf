/*
 * Starts the whole app in a fresh temporary folder, picks the second locale in the streaming
 * overlay's language drop-down and waits until the General settings are saved for the user. It
 * then quits, starts the app again in the same folder and checks that the same locale is selected.
 * Start and Stop bracket each run. The test sits in its own non-parallel collection because it
 * starts and stops the app itself instead of sharing the app fixture.
 */
using System;
using System.IO;
using CalriNia.ARES.Systems.IsarIntegration;
using CalriNia.ARES.Systems.Localization;
using CalriNia.Player.Ares;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using UnityEngine.Localization.Settings;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>
    /// The chosen language outlives a restart: picked in the streaming overlay's language drop-down (a choice per locale), it is
    /// saved as the user's General settings, and the app started again in the same folder selects it.
    /// </summary>
    [Collection(Name)]
    public class LanguageRestartTests
    {
        public const string Name = "ARES app restarted";

        [Fact]
        public void TheChosenLanguageIsSelectedAgainAfterARestart()
        {
            // A fresh folder per run, named with eight characters of a new GUID, so no settings
            // from earlier runs are found.
            string root = Path.Combine(Path.GetTempPath(), "ares-restart-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            // Saved so that the working directory Start changes can be restored afterwards.
            string previousDirectory = Environment.CurrentDirectory;
            try
            {
                var first = Start(root);
                var localization = first.Container.Resolve<LocalizationToolMediator>();
                Assert.True(first.WaitUntilInitialized(localization));
                bool saved = false;
                // Only a save of the General category to the user file type counts; the |= keeps
                // the flag once it has been seen.
                first.SettingsIOMediator.SettingsCategorySavedForUserType += (container, type) => saved |= type == SettingsSavedFileType.User && container.Category == "General";
                var overlay = UnityEngine.Object.FindObjectOfType<IsarOverlayWindowHandler>();
                Assert.True(first.TickUntil(() => overlay.GUIElementGUIController?.IsarOverlayWindow != null, 10));
                var languages = (TMPro.TMP_Dropdown)typeof(IsarOverlayWindow).GetField("_languageDropDown", System.Reflection.BindingFlags.Instance
                    | System.Reflection.BindingFlags.NonPublic).GetValue(overlay.IsarOverlayWindow);
                Assert.Equal(LocalizationSettings.AvailableLocales.Locales.Count, languages.options.Count);
                // Index 1 is the second locale; setting the drop-down's value inside a frame
                // selects that locale at once, as the next check shows.
                first.InFrame(() => languages.value = 1);
                Assert.Same(LocalizationSettings.AvailableLocales.Locales[1], LocalizationSettings.SelectedLocale);
                Assert.True(first.TickUntil(() => saved, 10));
                Stop(first);

                var second = Start(root);
                localization = second.Container.Resolve<LocalizationToolMediator>();
                Assert.True(second.WaitUntilInitialized(localization));
                // After the restart, the localization mediator reports index 1 once it has read
                // the saved setting.
                Assert.True(second.TickUntil(() => localization.CurrentLanguageIndex == 1, 10));
                Assert.Same(LocalizationSettings.AvailableLocales.Locales[1], LocalizationSettings.SelectedLocale);
                Stop(second);
            }
            finally
            {
                Environment.CurrentDirectory = previousDirectory;
                // Deletion errors are ignored, so a folder that is still in use does not fail a
                // test that otherwise passed.
                try { Directory.Delete(root, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
            }
        }

        private static AresSession Start(string root)
        {
            Directory.CreateDirectory(root);
            // The app runs with the root folder as its working directory.
            Environment.CurrentDirectory = root;
            var session = AresStart.Start(new AresStartOptions { RootFolder = root });
            // Waits up to 60 for every service; on failure, the message lists the services still
            // pending.
            Assert.True(session.WaitForAllServicesInitialized(60), session.PendingServices());
            // Sets the test thread's synchronization context to the engine's main-thread context,
            // so continuations posted to it run there.
            System.Threading.SynchronizationContext.SetSynchronizationContext(UnityEngine.Engine.MainThreadContext);
            return session;
        }

        /// <summary>Quits as the app quits (its launcher gone with it) and leaves the engine for the next start.</summary>
        private static void Stop(AresSession session)
        {
            session.Quit();
            // Resets the engine and releases its main thread, then clears the destroying flag so
            // the next Start does not begin with it set.
            UnityEngine.Engine.Reset();
            UnityEngine.Engine.ReleaseMainThread();
            CalnoDex.IsDestroying = false;
        }
    }

    /// <summary>
    /// A collection of its own with parallel runs disabled keeps this test from running alongside
    /// others while it starts and stops the app.
    /// </summary>
    [CollectionDefinition(LanguageRestartTests.Name, DisableParallelization = true)]
    public class LanguageRestartCollection
    {
    }
}
