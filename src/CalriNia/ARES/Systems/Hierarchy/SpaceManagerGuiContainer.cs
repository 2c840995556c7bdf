using System;

using Microsoft.MixedReality.Toolkit.Utilities;

using CalriNia.VeldeLin.Core.GUI;

using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.SceneSystem;


#if UNITY_EDITOR
using UnityEditor;
using UtilityBox.Editor;
using UtilityBox.Editor.DrawerHelper;
#endif


namespace CalriNia.ARES.Systems.Hierarchy
{
    [Serializable]
    public class SpaceManagerGuiContainer : BaseCalnoDexGUIContainer
    {
        [Implements(typeof(ISpaceManagerGuiController), TypeGrouping.ByNamespaceFlat)]
        public SystemType _GUIController;
        public SpaceManagerGuiProfile _GUIProfile;

        public override void PassParametersToParentClassContainer()
        {
            base._GUIController = _GUIController;
            base._GUIProfile = _GUIProfile;
        }
    }

#if UNITY_EDITOR
    /// <summary>
    /// Custom property drawer for metadata GUI containers
    /// </summary>
    [CustomPropertyDrawer(typeof(SpaceManagerGuiContainer), true)]
    public sealed class SpaceManagerGUIContainerDrawer : DefaultElementPropertyDrawer
    {
        public override string GetElementTypeDisplayName()
        {
            return "Space Manager GUI";
        }

        protected override int SuffixWidth => 92;

        protected override int PrefabFieldWidth => 100;
    }
#endif
}
