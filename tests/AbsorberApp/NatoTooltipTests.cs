using System.Collections.Generic;
using _Absorber.App.Components.Render;
using _Absorber.App.MapLocatables.Tooltip;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.ObjectPool.BasicComponents;
using _Absorber.Core.Services.NatoSymbology;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using TMPro;
using UnityEngine;
using Xunit;
using static _Absorber.App.MapLocatables.Tooltip.NatoTooltipSymbologyLookup;

namespace Tests.AbsorberApp
{
    // NATO/APP-6 tooltips: the tooltip factory asset takes a pooled tooltip for its owner and gives
    // it the frame and main icon that the symbology lookup holds for the owner's SIDC.
    [Collection(EngineCollection.Name)]
    public class NatoTooltipTests
    {
        // An owner that is no map locatable (a drawing, a ghost): the pool only needs its kill event.
        private sealed class Owner : IKillable
        {
            public Owner(GameObject go) { OwnerObject = go; }
            public event IKillable.KillHandler OnKill;
            public GameObject OwnerObject { get; }
            public void Kill() => OnKill?.Invoke(this);
        }

        private static KillableSpriteRenderer SpriteChild(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            var renderer = go.AddComponent<SpriteRenderer>();
            var killable = go.AddComponent<KillableSpriteRenderer>();
            TestScene.Field(killable, "spriteRenderer", renderer);
            return killable;
        }

        // The tooltip prefab: a pooled controller over the tooltip, its frame and icon sprites,
        // its labels, the follow and the connector line.
        private static NatoTooltip TooltipPrefab()
        {
            var go = Engine.CreatePrefab("NatoTooltip");
            var frame = SpriteChild(go, "Frame");
            var icon = SpriteChild(go, "Icon");
            var tooltip = go.AddComponent<NatoTooltip>();
            TestScene.Field(tooltip, "frameSprite", frame);
            TestScene.Field(tooltip, "iconSprite", icon);
            TestScene.Field(tooltip, "nameLabel", go.AddComponent<TextMeshPro>());
            TestScene.Field(tooltip, "matchPosition", go.AddComponent<MatchPosition>());
            TestScene.Field(tooltip, "pointToPoint", go.AddComponent<PointToPointLineRender>());
            go.AddComponent<KillableComponentController>();
            return tooltip;
        }

        private static Sprite Sprite(string name)
        {
            var sprite = UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
            sprite.name = name;
            return sprite;
        }

        private static FrameBuildData Frame(SymbolStandardIdentity identity, SymbolSet set, bool civilian = false) =>
            new() { identityContext = SymbolStandardIdentityContext.Reality, identity = identity, symbolSetIdentifier = set, isCivilian = civilian };

        [Fact]
        public void TooltipShowsTheFrameAndIconOfItsSidcAndFallsBackToTheDefaultFrame()
        {
            EngineThread.Run(() =>
            {
                using var scene = new TestScene();
                var lookup = ScriptableObject.CreateInstance<NatoTooltipSymbologyLookup>();
                var hostileLand = Sprite("HostileLand");
                var civilian = Sprite("CivilianInstallation");
                var unknown = Sprite("UnknownEquipment");
                var infantry = Sprite("Infantry");
                lookup.LoadFrameData(new Dictionary<FrameBuildData, Sprite>
                {
                    [Frame(SymbolStandardIdentity.Hostile, SymbolSet.LandUnit)] = hostileLand,
                    [Frame(SymbolStandardIdentity.Friend, SymbolSet.Installations, civilian: true)] = civilian,
                    // The factory's default code (unknown identity, land equipment).
                    [Frame(SymbolStandardIdentity.Unknown, SymbolSet.LandEquipment)] = unknown,
                });
                lookup.LoadMainIconData(new Dictionary<MainIconData, Sprite>
                {
                    [new MainIconData { symbolSetIdentifier = SymbolSet.LandUnit, entityIdentifier = 12, entityTypeIdentifier = 11 }] = infantry,
                });
                var factory = new NatoTooltipFactory();
                TestScene.Field(factory, "_tooltipLookup", lookup);
                TestScene.Field(factory, "_tooltipBasePrefab", TooltipPrefab());

                var owner = new Owner(new GameObject("Ghost"));
                // Hostile land unit, infantry.
                var hostile = (NatoTooltip)factory.BuildTooltip(owner, new SymbolIdentificationCode("30061000001211000000"));
                // A civil symbol takes the installations frames with the civilian flag.
                var shop = (NatoTooltip)factory.BuildTooltip(owner, new SymbolIdentificationCode("30031100001100000000"));
                // A code the lookup has no frame for: the default code's frame, no icon.
                var custom = (NatoTooltip)factory.BuildTooltip(owner, new SymbolIdentificationCode("30044000001100000000"));
                scene.Frames(2);

                SpriteRenderer FrameOf(NatoTooltip t) => t.transform.Find("Frame").GetComponent<SpriteRenderer>();
                SpriteRenderer IconOf(NatoTooltip t) => t.transform.Find("Icon").GetComponent<SpriteRenderer>();
                Assert.Same(hostileLand, FrameOf(hostile).sprite);
                Assert.Same(infantry, IconOf(hostile).sprite);
                Assert.Equal(1, IconOf(hostile).sortingOrder);
                Assert.Same(civilian, FrameOf(shop).sprite);
                Assert.Null(IconOf(shop).sprite);
                Assert.Same(unknown, FrameOf(custom).sprite);
                Assert.Null(IconOf(custom).sprite);

                // Killing the owner hands its tooltips back to the pool, cleared.
                owner.Kill();
                Assert.Null(FrameOf(hostile).sprite);
                Assert.Null(IconOf(hostile).sprite);
            });
        }
    }
}
