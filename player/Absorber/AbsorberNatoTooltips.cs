using System;
using System.Collections.Generic;
using _Absorber.App.Components.Render;
using _Absorber.App.MapLocatables.Tooltip;
using _Absorber.Core.ObjectPool.BasicComponents;
using _Absorber.Core.Services.NatoSymbology;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using TMPro;
using UnityEngine;
using static _Absorber.App.MapLocatables.Tooltip.NatoTooltipSymbologyLookup;

namespace Absorber.Player
{
    /// <summary>
    /// 006's NATO/APP-6 tooltip factory as the content's tooltip components hold it: the tooltip prefab (frame and icon
    /// sprites, labels, follow, connector line, grab bounds) and the symbology lookup. The symbol art is not in the repo:
    /// every frame (each standard identity of each symbol set, in each context, and the civilian installations) and the
    /// main icons of the content's symbols are blank sprites named after what they stand for.
    /// </summary>
    internal static class AbsorberNatoTooltips
    {
        public static NatoTooltipFactory CreateFactory(params SymbolIdentificationCode[] icons)
        {
            var art = new Texture2D(4, 4);
            Sprite Blank(string name)
            {
                var sprite = UnityEngine.Sprite.Create(art, new Rect(0, 0, 4, 4), Vector2.zero);
                sprite.name = name;
                return sprite;
            }

            var frames = new Dictionary<FrameBuildData, Sprite>();
            foreach (SymbolStandardIdentityContext context in Enum.GetValues(typeof(SymbolStandardIdentityContext)))
            foreach (SymbolStandardIdentity identity in Enum.GetValues(typeof(SymbolStandardIdentity)))
            {
                foreach (SymbolSet set in Enum.GetValues(typeof(SymbolSet)))
                    frames[new FrameBuildData { identityContext = context, identity = identity, symbolSetIdentifier = set }] =
                        Blank($"Frame {context} {identity} {set}");
                frames[new FrameBuildData { identityContext = context, identity = identity, symbolSetIdentifier = SymbolSet.Installations, isCivilian = true }] =
                    Blank($"Frame {context} {identity} Civilian");
            }
            var mainIcons = new Dictionary<MainIconData, Sprite>();
            foreach (var code in icons)
                mainIcons[new MainIconData
                {
                    symbolSetIdentifier = code.GetSymbolSet(), entityIdentifier = code.GetSymbolEntity(),
                    entityTypeIdentifier = code.GetSymbolEntityType(), entitySubTypeIdentifier = code.GetSymbolEntitySubType()
                }] = Blank($"Icon {code.GetSymbolSet()} {code.GetSymbolEntity()}-{code.GetSymbolEntityType()}-{code.GetSymbolEntitySubType()}");
            var lookup = ScriptableObject.CreateInstance<NatoTooltipSymbologyLookup>();
            lookup.LoadFrameData(frames);
            lookup.LoadMainIconData(mainIcons);

            var factory = new NatoTooltipFactory();
            AbsorberScenes.Set(factory, "_tooltipLookup", lookup);
            AbsorberScenes.Set(factory, "_tooltipBasePrefab", CreatePrefab());
            return factory;
        }

        static NatoTooltip CreatePrefab()
        {
            var go = Engine.CreatePrefab("NatoTooltip");
            var tooltip = go.AddComponent<NatoTooltip>();
            AbsorberScenes.Set(tooltip, "frameSprite", Sprite(go, "Frame"));
            AbsorberScenes.Set(tooltip, "iconSprite", Sprite(go, "Icon"));
            AbsorberScenes.Set(tooltip, "nameLabel", AbsorberScenes.Child(go, "Name").AddComponent<TextMeshPro>());
            AbsorberScenes.Set(tooltip, "unitLabel", AbsorberScenes.Child(go, "UnitNumber").AddComponent<TextMeshPro>());
            AbsorberScenes.Set(tooltip, "matchPosition", go.AddComponent<MatchPosition>());
            // The connector line from the unit up to the tooltip (its mesh blank art).
            var line = go.AddComponent<PointToPointLineRender>();
            AbsorberScenes.Set(line, "point2", go.transform);
            AbsorberScenes.Set(line, "meshContainer", AbsorberScenes.Child(go, "Line"));
            AbsorberScenes.Set(tooltip, "pointToPoint", line);
            go.AddComponent<KillableComponentController>();
            // The tooltip follows its unit's render layer (the inspector's event is empty).
            AbsorberScenes.RenderLayer(go);
            // What the user grabs to move the unit by its tooltip.
            var bounds = AbsorberScenes.Child(go, "Bounds");
            bounds.AddComponent<BoxCollider>();
            AbsorberBoundingBoxes.AddBox(bounds);
            AbsorberScenes.Set(tooltip, "boundsBox", bounds);
            return tooltip;
        }

        static KillableSpriteRenderer Sprite(GameObject parent, string name)
        {
            var child = AbsorberScenes.Child(parent, name);
            var killable = child.AddComponent<KillableSpriteRenderer>();
            AbsorberScenes.Set(killable, "spriteRenderer", child.AddComponent<SpriteRenderer>());
            return killable;
        }
    }
}
