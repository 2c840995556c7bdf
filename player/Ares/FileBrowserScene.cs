using System;
using CalriNia.ARES.Systems.FileBrowser;
using CalriNia.ARES.Systems.Hierarchy;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The file browser window as its art holds it: the browser base of CalriNiaFileBrowser's GUI profile is a detachable panel
    /// with the browser element (its path header, bookmarks, buttons and toggles blank; the file list's row; the icon material; the Omniverse login form) and the path header with its part and separator prefabs.
    /// </summary>
    public static class FileBrowserScene
    {
        public static void Build(Func<Type, Component> sceneComponent)
        {
            var profile = GuiScene.Profile<FileBrowserGUIProfile>(sceneComponent(typeof(CalriNiaFileBrowser)));
            // Instantiated outside the container: the auto-injecter injects its bookmarks from the scene's.
            profile.BrowserBase = GuiPrefabs.Prefab("FileBrowser", typeof(Zenject.ZenAutoInjecter), typeof(DetachablePanel), typeof(FileBrowserGuiElement));
            // The file list's row: an entry's name, extension, size, date, icon, its button and check box.
            var fileList = (Component)typeof(FileBrowserGuiElement).GetField("_fileScrollableList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .GetValue(profile.BrowserBase.GetComponent<FileBrowserGuiElement>());
            GuiPrefabs.ListRows(fileList.gameObject, fileList.GetType(), typeof(FileBrowserListItem));
            // The files' icons: the material each category's icon is drawn with (the icons themselves are blank).
            SerializedData.Set(profile.BrowserBase.GetComponent<FileBrowserGuiElement>(), "_baseIconMaterial",
                new Material(Shader.Find("Universal Render Pipeline/Unlit")) { name = "FileIcon" });
            profile.DefaultIcon = new Texture2D(1, 1) { name = "DefaultFileIcon" };
            // The Omniverse login panel (hidden until the Omniverse toggle shows it): the login form, its server, e-mail and password
            // fields, its failure and in-progress texts and saved-credentials list (hidden), and its login button.
            var panel = profile.BrowserBase.GetComponent<FileBrowserGuiElement>().OmniverseLoginPanel;
            panel.SetActive(false);
            var login = panel.AddComponent(AresConfigurations.ScriptType("CalriNia.Ares.Pro.Omniverse.OmniverseLoginUI"));
            SerializedData.Set(login, "_omniverseLoginPanel", panel);
            GuiScene.Fill(login, panel, 1);
            foreach (var hidden in new[] { "_loginFailedText", "_loggingInProgressText", "_omniverseLoginListPanel" }) ((GameObject)SerializedData.Get(login, hidden)).SetActive(false);
            UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(SceneTools.Child("LoginButton", panel).AddComponent<Microsoft.MixedReality.Toolkit.UI.Interactable>().OnClick,
                (UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), login, "OnLoginButtonClicked"));
            // The path header: a part per folder of the path (its name, a button to go there) and a separator after each.
            profile.PathText = GuiPrefabs.Prefab("FilePath", typeof(FilePathGUIBehaviour));
            var path = profile.PathText.GetComponent<FilePathGUIBehaviour>();
            path.PathPartPrefab = GuiPrefabs.Prefab("FilePathPart", typeof(RectTransform), typeof(FilePathTextPart));
            var button = SceneTools.Child("Button", path.PathPartPrefab);
            button.AddComponent<BoxCollider>();
            button.AddComponent<Microsoft.MixedReality.Toolkit.UI.Interactable>();
            path.PathSeperatorPrefab = Engine.CreatePrefab("FilePathSeparator");
        }
    }
}
