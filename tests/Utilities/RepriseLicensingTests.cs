using System;
using System.Collections.Generic;
using System.IO;
using CalriNia.Space.Licensing.Reprise;
using UnityEngine;
using Xunit;
using Zenject;

namespace Tests.Utilities
{
    /// <summary>014: RLM licensing with the stand-in client, which knows no licence server and refuses every checkout.</summary>
    [Collection(EngineCollection.Name)]
    public class RepriseLicensingTests : EngineTest
    {
        [Fact]
        public void EveryCheckoutIsRefused_TheAppStaysInDemoMode()
        {
            // The bindings of 035 SceneMonoInstaller (that installer is not in the build yet).
            var container = new DiContainer();
            container.Bind<RepriseLicenseManager>().FromNew().AsSingle();
            container.Bind<LicensingModel>().FromNew().AsSingle();
            container.Bind<RlmHostIdProvider>().FromNew().AsSingle();
            var manager = container.Resolve<RepriseLicenseManager>();
            var model = container.Resolve<LicensingModel>();
            Assert.Same(model, manager.Model);
            var notified = new List<(string property, object value)>();
            model.PropertyChanged += (sender, property) =>
                notified.Add((property, property == nameof(LicensingModel.LatestError) ? model.LatestError : null));

            var folder = Directory.CreateTempSubdirectory("licensing").FullName;
            try
            {
                manager.LicenseFolderPath = folder;
                manager.Initialize();
                Assert.True(manager.IsInitialized);
                Assert.NotEqual(IntPtr.Zero, manager.RlmHandle);

                var license = manager.CheckoutSpaceLicense();
                model.UpdateLicense(license);
                Assert.False(license.IsValid);
                Assert.Equal(LicensingConstants.RLM_CONNECTION_ERROR_TO_LIC_SERVER, license.LicenseState.Key);
                Assert.Contains("license server", license.LicenseState.ErrorMessage);
                Assert.False(license.SendServerHeartBeat());
                Assert.False(manager.HasValidSpaceLicense);
                Assert.Equal(LicenseStatus.Demo, model.LicenseType);
                Assert.Contains(notified, n => n.property == nameof(LicensingModel.SpaceLicense));

                // The error reaches bound views once, then the model clears it.
                model.LatestError = license.LicenseState.ErrorMessage;
                Assert.Contains(notified, n => n.property == nameof(LicensingModel.LatestError) && (string)n.value == license.LicenseState.ErrorMessage);
                Assert.Equal(string.Empty, model.LatestError);

                manager.ReadAvailableLicensesFromServer();
                Assert.False(manager.HasLicensesOnServer);

                manager.ActivateRoaming(0);
                Assert.Equal("today", Environment.GetEnvironmentVariable(EnvironmentVarManager.ROAMING_ENVIRONMENT_VAR));
                manager.ActivateRoaming(5);
                Assert.Equal("5", Environment.GetEnvironmentVariable(EnvironmentVarManager.ROAMING_ENVIRONMENT_VAR));
                manager.DeactivateRoaming();
                Assert.True(string.IsNullOrEmpty(Environment.GetEnvironmentVariable(EnvironmentVarManager.ROAMING_ENVIRONMENT_VAR)));

                // Returning a roamed licence needs a checkout, which is refused: the refused licence comes back.
                var roamed = manager.ReleaseRoamedLicense();
                Assert.NotNull(roamed.FailedSpaceLicense);
                Assert.Equal(EnvironmentVarManager.RETURN_ROAM_LIC, Environment.GetEnvironmentVariable(EnvironmentVarManager.ROAMING_ENVIRONMENT_VAR));

                manager.ReleaseFloatingLicense();
                Assert.False(manager.IsInitialized);
                Assert.False(manager.HasValidSpaceLicense);

                // The host id comes from StreamingAssets/rlmutil.exe (Windows only, not shipped): it cannot start.
                var hostIds = container.Resolve<RlmHostIdProvider>();
                string found = null;
                hostIds.HostIdFound += id => found = id;
                hostIds.ReadHostId();
                Assert.Null(found);
                Assert.Contains(Log, l => l.type == LogType.Warning && l.message.StartsWith("Could not start RlmUtils"));
            }
            finally
            {
                manager.DeactivateRoaming();
                Directory.Delete(folder, true);
            }
        }
    }
}
