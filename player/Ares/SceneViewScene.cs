using System;
using CalriNia.ARES.Systems.SceneManagement;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The scene panel's window (035 SceneViewManager's GUI profile) as its art holds it: the name a space has until the user
    /// names it, which the panel hands the scene management when its name field is empty (the space's folder is named after it).
    /// </summary>
    public static class SceneViewScene
    {
        public const string DefaultSpaceName = "New Space";

        public static void Build(Func<Type, Component> sceneComponent)
        {
            var profile = GuiScene.Profile<SceneViewGUIProfile>(sceneComponent(typeof(SceneViewManager)));
            SerializedData.Set(profile.DetachableWindow, "_defaultSpaceName", DefaultSpaceName);
        }
    }
}
