using System;
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.Systems.ObjectInteraction.Explosion;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The exploded-view panel (the tools window's explosion tab) as its art holds it: the size and factor sliders (the factor slider
    /// twice, attached to the panel and detachable, each holding its parts), the axis toggles, the reset and reattach buttons and a
    /// direction drop-down per axis, whose choices the mediator's inspector lists (both ways, positive only, negative only).
    /// </summary>
    public static class ExplosionPanelScene
    {
        public static void Build(Func<Type, Component> sceneComponent)
        {
            var mediator = sceneComponent(typeof(ExplosionDisassemblyMediator));
            var directions = new List<DropDownItemContainer>();
            foreach (var direction in Enum.GetNames(typeof(ExplosionDirection)))
                directions.Add(new DropDownItemContainer { Text = direction, UseLocaID = false, UseIcon = false });
            SerializedData.Set(mediator, "_explosionDirectionOptions", directions);

            var prefab = Engine.CreatePrefab("ExplosionPanel");
            prefab.AddComponent<Zenject.ZenAutoInjecter>();
            var panel = prefab.AddComponent<ExplosionGUIPanel>();
            foreach (var (field, type) in new[] { ("_factorSlider_attached", typeof(FactorSlider)), ("_factorSlider_detached", typeof(DetachedFactorSlider)) })
            {
                var slider = SceneTools.Child(field, prefab).AddComponent(type);
                GuiScene.Fill(slider, slider.gameObject, 1);
                SerializedData.Set(panel, field, slider);
            }
            GuiPrefabs.DropDowns(prefab);
            GuiScene.Profile<ExplosionGUIProfile>(mediator).GUIPrefab = panel;
        }
    }
}
