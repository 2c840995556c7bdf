using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Utilities
{
    /// <summary>017: the launcher scene as `player space-launcher` starts it. Off Windows the registry and DXGI are missing.</summary>
    [Collection(EngineCollection.Name)]
    public class SpaceLauncherTests : EngineTest
    {
        [Fact]
        public void OffWindows_StartFailsAtTheRegistry_NoAdapterIsListed_AndStartingTheMainProgramFails()
        {
            SpaceLauncherScene.Start();
            Frames(2);

            // Start reads the install path from the registry first; off Windows that throws and the
            // engine logs it, so the adapter list (DXGI) is never filled and no listener is added.
            var (message, type) = Assert.Single(Log, l => l.type == LogType.Exception);
            Assert.Contains("PlatformNotSupportedException", message);
            var canvas = GameObject.Find("LauncherCanvas");
            Assert.NotNull(canvas.GetComponent<SpaceLauncherManager>());
            var dropdown = canvas.GetComponentInChildren<TMP_Dropdown>();
            Assert.Empty(dropdown.options);
            // The error note is shown only when the registry answers without the key.
            Assert.False(canvas.transform.Find("Error").gameObject.activeSelf);
            Assert.True(canvas.GetComponent<CanvasGroup>().interactable);

            // The start button runs the main program from the (unknown) install path; with no path
            // Process.Start throws before Application.Quit, so the launcher stays open.
            var start = canvas.GetComponentInChildren<Button>();
            Assert.ThrowsAny<InvalidOperationException>(() => start.onClick.Invoke());
            Assert.True(Engine.Tick(1f / 60f));
        }
    }
}
