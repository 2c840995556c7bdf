/*
 * Checks the typed settings provider and the settings I/O mediator together. After start-up,
 * default and per-user settings files exist, a typed read succeeds only with the stored type, and
 * setting a value raises SettingsDataChanged. The test then saves, undoes and resets through the
 * mediator. It counts the saved, undo and reset events in one shared counter and checks the user
 * file's contents after each step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using Xunit;

namespace Tests.CalriNiaServices
{
    [Collection(AresAppCollection.Name)]
    public class SettingsTests
    {
        private readonly AresAppFixture _app;
        public SettingsTests(AresAppFixture app) => _app = app;

        /// <summary>
        /// Reads the measurement unit as an int. The test fails if the key is missing or the value
        /// cannot be read as an int.
        /// </summary>
        private int Unit()
        {
            Assert.True(CalnoDex.ApplicationSettingsProvider.TryGetValueFromSettings(AresAppFixture.SettingsCategoryName, AresAppFixture.MeasurementUnitKey, out int unit));
            return unit;
        }

        [Fact]
        public void TypedSettingsChangeWithEventsAndAreSavedUndoneAndResetAsXmlFilesInTheUserFolder()
        {
            Assert.True(_app.AllServicesInitialized);
            var mediator = _app.Session.SettingsIOMediator;
            var settings = CalnoDex.ApplicationSettingsProvider;
            // Waits for both the mediator's start-up and the provider's ready flag, because the
            // files and values checked next exist only after both.
            Assert.True(_app.Session.TickUntil(() => mediator.IsInitializationFinished && settings.SettingIsReady, 20));
            string users = CalnoDex.UserManagementService.UserDirectoryPath;
            // The per-user file lies under the user directory, then the user name, then a
            // SettingsUser folder, ending in the category's file.
            string userFile = Path.Combine(users, CalnoDex.UserManagementService.GetCurrentUser().Credentials.UserName, "SettingsUser", "UnitsSettings.data");
            // At start the category's defaults were written for every user and copied for the current one.
            Assert.True(File.Exists(Path.Combine(users, "SettingsDefault", "UnitsSettings.data")));
            Assert.True(File.Exists(userFile));
            Assert.Equal(0, Unit());
            Assert.False(settings.TryGetValueFromSettings(AresAppFixture.SettingsCategoryName, AresAppFixture.MeasurementUnitKey, out string _)); // wrong type

            var changes = new List<IParsedSettingsContainer>();
            int done = 0;
            void OnChanged(IParsedSettingsContainer container, bool dirty) => changes.Add(container);
            // One counter serves all three mediator events, so each Await count is the running
            // total of completed events.
            void OnDone() => done++;
            settings.SettingsDataChanged += OnChanged;
            mediator.AllSettingsSaved += OnDone;
            mediator.AllSettingsUndo += OnDone;
            mediator.AllSettingsReset += OnDone;
            void Await(int count) => Assert.True(_app.Session.TickUntil(() => done >= count, 10));
            try
            {
                Assert.True(settings.TrySetValueToSettings(AresAppFixture.SettingsCategoryName, AresAppFixture.MeasurementUnitKey, 1, true));
                Assert.True(_app.Session.TickUntil(() => changes.Count == 1, 5));
                Assert.Equal(1, changes[0].Settings[AresAppFixture.MeasurementUnitKey]);

                mediator.SaveAllSettings("Main");
                // The first save brings the total to 1.
                Await(1);
                Assert.Contains("Value=\"1\"", File.ReadAllText(userFile));

                // Undo goes back to what the user saved last.
                settings.TrySetValueToSettings(AresAppFixture.SettingsCategoryName, AresAppFixture.MeasurementUnitKey, 2, true);
                // The value 2 is never saved, so undo must bring back 1. Undo raises its own event
                // and also a save, which takes the total from 1 to 3.
                mediator.UndoAllSettings("Main");
                Await(3); // undo saves again
                Assert.Equal(1, Unit());

                // Reset takes the defaults and saves them for the user.
                mediator.ResetAllSettings("Main");
                // Reset also raises its own event plus a save, so the total goes from 3 to 5.
                Await(5);
                Assert.Equal(0, Unit());
                Assert.Contains("Value=\"0\"", File.ReadAllText(userFile));
            }
            finally
            {
                // All four handlers come off the shared provider and mediator whether or not the
                // assertions passed.
                settings.SettingsDataChanged -= OnChanged;
                mediator.AllSettingsSaved -= OnDone;
                mediator.AllSettingsUndo -= OnDone;
                mediator.AllSettingsReset -= OnDone;
            }
        }
    }
}
