using System;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.ARES.Systems.Tools.ObjectAnimation;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>The object animation panel (the tools window's animation tab) as its art holds it: its list of clips, a row each (whose
    /// background's mesh shows unless the row's highlight panel does).</summary>
    public static class ObjectAnimationPanelScene
    {
        public static void Build(Func<Type, Component> sceneComponent)
        {
            var panel = GuiScene.Profile<ObjectAnimationGUIProfile>(sceneComponent(typeof(ObjectAnimationMediator))).AnimatinWindowGuiPrefab;
            GuiPrefabs.ListRows(panel.gameObject, typeof(AresScrollableList), typeof(AnimationListItem));
            var row = (AnimationListItem)SerializedData.Get(panel.GetComponentInChildren<AresScrollableList>(true), "_listItemPrefab");
            ((Transform)SerializedData.Get(row, "_background")).gameObject.AddComponent<MeshRenderer>();
        }
    }
}
