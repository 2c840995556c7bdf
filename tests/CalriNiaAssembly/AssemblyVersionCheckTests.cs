using System;
using System.Collections.Generic;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions.Compatibility;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaAssembly
{
    /// <summary>
    /// The version check AssemblyImporter makes when an import completes, before it builds the assembly: the imported root must
    /// carry an AssemblyRoot and attachable parts, and the version tag in its name ("[vYYYY.x.x.x]") is compared with the app
    /// version (2023.1.0.0, 2023.1.1.0 and 2024.0.0.0 accept each other); the verdict is shown as a toast on the scene's HUD.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class AssemblyVersionCheckTests
    {
        private readonly AresAppFixture _app;
        public AssemblyVersionCheckTests(AresAppFixture app) => _app = app;

        private static GameObject ImportedAssembly(string name, bool withAssemblyRoot = true)
        {
            var root = new GameObject(name);
            if (withAssemblyRoot) root.AddComponent<AssemblyRoot>();
            new GameObject("Bracket").AddComponent<Attachable>().transform.SetParent(root.transform, false);
            return root;
        }

        private static void WithAppVersion(string appVersion, List<GameObject> roots, Action check)
        {
            var previous = Application.version;
            Application.version = appVersion;
            try { check(); }
            finally
            {
                Application.version = previous;
                foreach (var root in roots) UnityEngine.Object.Destroy(root);
            }
        }

        [Fact]
        public void ImportedAssembly_IsTakenWhenItsVersionTagFitsTheAppVersion()
        {
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());
            var toast = AssemblyExtensionScene.SceneHudToast();
            // AppManager shows one toast at a time; toasts of imports before are let end first where the verdict is to be shown.
            while (AppManager.CurrentAssemblyData == null && AppManager.Instance.IsDisplayingToast)
            {
                Assert.True(_app.Session.TickUntil(() => !AppManager.Instance.IsDisplayingToast, 10));
                _app.Session.Tick(2);
            }
            var determined = new List<CompatibilityResult>();
            Action<CompatibleAssetType, CompatibilityResult> onDetermined = (_, result) => determined.Add(result);
            CompatibilityManager.CompatibilityDetermined += onDetermined;
            var roots = new List<GameObject>();
            try
            {
                WithAppVersion("2024.0.0.0", roots, () =>
                {
                    // The "supported" toast is shown only while no assembly is loaded (other tests of this app may have loaded one).
                    var before = toast.CurrentMessage;
                    var expectedToast = AppManager.CurrentAssemblyData == null ? "Assembly Extension supported AssetBundle loaded" : before;
                    roots.Add(ImportedAssembly("AssemblySequence_Pump [v2023.1.1.0]"));
                    Assert.True(CompatibilityManager.CheckAssetBundleCompatibility(roots[^1], out var version, out var result));
                    Assert.Equal((new Version(2023, 1, 1, 0), CompatibilityResult.Compatible), (version, result));
                    Assert.Equal(expectedToast, toast.CurrentMessage);

                    // An older version outside the accepted set is still loaded, with a mismatch warning.
                    roots.Add(ImportedAssembly("AssemblySequence_Pump [v2022.1.0.0]"));
                    Assert.True(CompatibilityManager.CheckAssetBundleCompatibility(roots[^1], out _, out result));
                    Assert.Equal(CompatibilityResult.VersionMismatch, result);
                });
                Assert.Equal(new[] { CompatibilityResult.Compatible, CompatibilityResult.VersionMismatch }, determined);
            }
            finally
            {
                CompatibilityManager.CompatibilityDetermined -= onDetermined;
                _app.Session.Tick();
            }
        }

        [Fact]
        public void ImportedModel_WithoutAssemblyRootOrVersionTag_BuildsNoAssembly()
        {
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());
            var roots = new List<GameObject>();
            WithAppVersion("2024.0.0.0", roots, () =>
            {
                // A model that is no assembly (no AssemblyRoot) is left alone, without a verdict.
                roots.Add(ImportedAssembly("Pump [v2024.0.0.0]", withAssemblyRoot: false));
                Assert.False(CompatibilityManager.CheckAssetBundleCompatibility(roots[^1], out _, out var result));
                Assert.Equal(CompatibilityResult.Undetermined, result);

                // No tag: the version read is "UNDETECTABLE", which parses as no Version; the check refuses it as of unknown
                // version, so AssemblyImporter's set-up of such an assembly stops there and no assembly is built.
                roots.Add(ImportedAssembly("AssemblySequence_Pump"));
                Assert.False(CompatibilityManager.CheckAssetBundleCompatibility(roots[^1], out var version, out result));
                Assert.Null(version);
                Assert.Equal(CompatibilityResult.UnknownVersion, result);
            });
            _app.Session.Tick();
        }
    }
}
