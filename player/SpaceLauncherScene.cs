using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// 017's launcher scene, a program of its own (`player space-launcher`): SpaceLauncherManager picks the
// GPU adapter (DXGI) and starts "Calrinia Space.exe" from the install path in the registry with
// -force-device-index. The scene asset is not in the repo; Populate builds what it holds.
public static class SpaceLauncherScene
{
    public const string SceneName = "SpaceLauncher";

    /// <summary>Registers the scene with the engine (SceneManager.LoadScene builds it).</summary>
    public static void Register() => Engine.RegisterScene(SceneName, Populate);

    /// <summary>Boots the engine into the launcher scene and runs frames until Application.Quit (or Ctrl+C).</summary>
    public static int Run()
    {
        Console.CancelKeyPress += (_, e) =>
        {
            e.Cancel = true;
            Application.Quit();
        };
        Start();
        return Engine.RunUntilQuit();
    }

    /// <summary>Loads the launcher scene as the player's first scene.</summary>
    public static void Start()
    {
        Register();
        // The launcher is built as a program of its own: its scripts (017) have no
        // [RuntimeInitializeOnLoadMethod]; those in Assembly-CSharp belong to the other apps.
        Engine.Boot(Array.Empty<Assembly>(), SceneName);
    }

    /// <summary>The launcher canvas: the adapter dropdown, the start button, the error note (hidden) and the manager on the canvas.</summary>
    private static void Populate(Scene scene)
    {
        var canvas = new GameObject("LauncherCanvas");
        canvas.SetActive(false);
        canvas.AddComponent<RectTransform>();
        canvas.AddComponent<Canvas>();
        var canvasGroup = canvas.AddComponent<CanvasGroup>();

        var dropdown = new GameObject("AdapterDropdown").AddComponent<TMP_Dropdown>();
        dropdown.transform.SetParent(canvas.transform, false);

        var error = new GameObject("Error");
        error.transform.SetParent(canvas.transform, false);
        error.SetActive(false);

        var startButton = new GameObject("StartButton").AddComponent<Button>();
        startButton.transform.SetParent(canvas.transform, false);

        var manager = canvas.AddComponent<SpaceLauncherManager>();
        SetField(manager, "_dropdown", dropdown);
        SetField(manager, "_error", error);
        SetField(manager, "_canvasGroup", canvasGroup);
        startButton.onClick.AddListener(manager.StartApplication);

        canvas.SetActive(true);
    }

    // What the inspector holds for a [SerializeField] of the scene.
    private static void SetField(object target, string name, object value) =>
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
}
