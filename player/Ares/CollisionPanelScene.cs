using System;
using CalriNia.ARES.Systems.CollisionTools;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The hand collision panel (the tools window's collision tab) as its art holds it: its outline, outline-plus and intersection
    /// buttons and its hand rejection switch are toggles whose toggle receiver tells the panel when they are switched on and off.
    /// </summary>
    public static class CollisionPanelScene
    {
        public static void Build(Func<Type, Component> sceneComponent)
        {
            var panel = GuiScene.Profile<CollisionToolsPanelGUIProfile>(sceneComponent(typeof(HandCollisionPanelGUIMediator))).GUIPrefab;
            foreach (var field in new[] { "_handOutlineToggle", "_handOutlinePlusToggle", "_handIntersectionToggle", "_handRejectionToggle" })
                GuiPrefabs.Toggle(((Component)SerializedData.Get(panel, field)).GetComponent<Interactable>());
        }
    }
}
