/*
 * Tints a map locatable's renderers with the color held in its color property, using a
 * MaterialPropertyBlock so the shared material is left unchanged. InitComponent starts a
 * fire-and-forget wait that ends when the render model reports loaded, or stops if the locatable's
 * kill token is cancelled. Once the renderers exist, the color is applied immediately and again on
 * every property update. When the locatable is killed, each renderer's override is cleared.
 */
using System.Threading;
using _Absorber.Core.Extensions;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Infrastructure.AbsorberApp;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UnityEngine;

namespace _Absorber.App.MapLocatables.Components
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Factory/Components/ColoredRenderComponent", fileName = "ColoredRenderComponent")]
    public class ColoredRenderComponent : MapLocatableComponent
    {
        public override void InitComponent( MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable )
        {
            AwaitModelLoaded( mapLocatable, mapLocatable.OnKillCancellationToken ).Forget();
        }

        private async UniTaskVoid AwaitModelLoaded(UniversalMapLocatable mapLocatable, CancellationToken token)
        {
            // With no render model there is nothing to tint, so no handlers are hooked up at all.
            if (mapLocatable.RenderModel == null)
            {
                return;
            }
            await UniTask.WaitUntil( () => mapLocatable.RenderModel.IsLoaded, cancellationToken: token);
            // This check stops a locatable killed during the wait from getting handlers attached.
            if (token.IsCancellationRequested)
            {
                return;
            }
            
            var abs = mapLocatable.RenderModel?.VisualReference;
            // Handlers are registered only past this check, so RemoveColorMapping and
            // UpdateColorProperties can read Renderers.Value without checking HasValue.
            if ( abs == null || !abs.Renderers.HasValue )
            {
                return;
            }
            mapLocatable.OnKill += RemoveColorMapping;
            
            // The lambda captures this locatable, so each update recolors the same renderers.
            mapLocatable.LocatableProperties.OnPropertiesUpdated += () => UpdateColorProperties( mapLocatable);
            // The color property may already be set before any update fires, so it is applied once
            // right away.
            UpdateColorProperties(mapLocatable);
        }

        /// <summary>
        /// Handles kill callbacks; an owner that isn't a UniversalMapLocatable is ignored.
        /// </summary>
        private void RemoveColorMapping(IKillable owner)
        {
            if (owner is not UniversalMapLocatable mapLocatable)
            {
                return;
            }

            foreach ( var renderer in mapLocatable.RenderModel.VisualReference.Renderers.Value )
            {
                if ( renderer == null )
                {
                    continue;
                }
                // Assigning a fresh, empty block removes the _Color override, and the renderer
                // falls back to its material's own color.
                renderer.SetPropertyBlock(new MaterialPropertyBlock());
            }
        }

        /// <summary>
        /// If the color property is absent or null, the renderers keep whatever color they last
        /// had.
        /// </summary>
        private void UpdateColorProperties(UniversalMapLocatable mapLocatable)
        {
            if ( !mapLocatable.LocatableProperties.TryGetValueOfProperty<MapLocatableColorProperty>( out var colorProperty ) )
            {
                return;
            }

            if ( colorProperty == null )
            {
                return;
            }

            var renderAbsVisual = mapLocatable.RenderModel.VisualReference;
            // A single block carrying _Color is built once and assigned to every renderer.
            var props = new MaterialPropertyBlock();
            props.SetColor("_Color", colorProperty.Color);

            foreach ( var renderer in renderAbsVisual.Renderers.Value )
            {
                renderer.SetPropertyBlock(props);
            }
        }
    }
}
