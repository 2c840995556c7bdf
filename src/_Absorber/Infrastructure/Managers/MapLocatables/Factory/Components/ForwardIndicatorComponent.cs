/*
 * Draws a forward-direction sprite on each locatable on non-headless instances. InitComponent
 * takes a pooled sprite, links its render layer to the locatable's render container and hides it.
 * It then starts SetupSpriteRenderer. That method waits for the render model to load, then makes
 * the sprite follow the model's position and rotation, scales it to the model's horizontal size
 * and shows it. The wait is tied to the locatable's kill cancellation token.
 */
using System.Threading;
using _Absorber.Core.Jobs.Utility;
using _Absorber.Core.ObjectPool;
using _Absorber.Core.ObjectPool.BasicComponents;
using _Absorber.Core.Testing;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using _Absorber.Infrastructure.Managers.Network.Render;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components
{
    [CreateAssetMenu(fileName = "ForwardIndicator",
        menuName = "ScriptableObjects/Factory/DeviceComponents/ForwardIndicatorComponent", order = 5)]
    public class ForwardIndicatorComponent : MapLocatableComponent
    {
        private const float MaxZoomScaleRatio = 0.015f; // Verified on device manually.
        [SerializeField] private KillableSpriteRenderer spritePrefab;
        [SerializeField] private Sprite forwardIndicatorSprite;
        [Range(1, 5), SerializeField] private float forwardIndicatorScaleMultiplier = 1.5f; // Inspector adjustment.
        private KillableComponentPool<KillableSpriteRenderer> _prefabPool;

        public override void InitComponent(MapLocatableFactoryBlueprint blueprint,
            UniversalMapLocatable mapLocatable)
        {
            if (PlatformUtils.IsRunningHeadless)
                return;

            // The pool is built once per asset with one pre-created instance and shared by all
            // locatables this asset initialises.
            _prefabPool ??= new KillableComponentPool<KillableSpriteRenderer>(
                1, spritePrefab.gameObject, objectName: $"Forward Indicator Sprite {name}");
            var spriteRenderer = _prefabPool.GetWithReleaseOnKill(mapLocatable);
            SetupRenderLayerElement(mapLocatable, spriteRenderer.gameObject);
            // The sprite stays hidden until setup finishes, so it never shows before the model's
            // bounds are known.
            spriteRenderer.gameObject.SetActive(false);

            // Fire-and-forget; InitComponent returns before the sprite is placed.
            SetupSpriteRenderer(mapLocatable, spriteRenderer, mapLocatable.OnKillCancellationToken).Forget();
        }

        private async UniTaskVoid SetupSpriteRenderer(UniversalMapLocatable owner,
            KillableSpriteRenderer spriteRenderer, CancellationToken token)
        {
            // Without a render model the sprite stays inactive for this locatable's lifetime.
            if (owner.RenderModel == null) return;

            if (!owner.RenderModel.IsLoaded)
                await UniTask.WaitUntil(() => owner.RenderModel.IsLoaded,
                    cancellationToken: token);
            // Catches a kill that lands after the wait has finished, so a sprite that is being
            // released is not set up.
            if (token.IsCancellationRequested) return;

            // Pooled objects are reused, so the match components may already be present from an
            // earlier owner; they are only added when missing.
            if (!spriteRenderer.gameObject.TryGetComponent<MatchPosition>(out var childMatchPosition))
                childMatchPosition = spriteRenderer.gameObject.AddComponent<MatchPosition>();

            if (!spriteRenderer.gameObject.TryGetComponent<MatchRotation>(out var childMatchRotation))
                childMatchRotation = spriteRenderer.gameObject.AddComponent<MatchRotation>();

            spriteRenderer.SpriteRenderer.sprite = forwardIndicatorSprite;
            var defaultBounds = owner.RenderModel.DefaultScaleBounds;
            var boundsCenter = owner.RenderModel.DefaultBounds.center;
            // Uses the larger horizontal extent; the height (y) does not affect the indicator
            // size.
            var sizeMax = Mathf.Max(defaultBounds.x, defaultBounds.z);
            // worldPositionStays is false, so the sprite keeps its local transform values under
            // the UI container.
            spriteRenderer.transform.SetParent(owner.UIContainer.transform, false);
            childMatchPosition.MatchType = MatchLogic.TransformToTarget;
            childMatchPosition.LocalOffset = true;
            // With LocalOffset set, the bounds centre is passed as the offset, which places the
            // sprite at the model's centre rather than its pivot.
            childMatchPosition.SetTarget(owner.RenderContainer.transform, boundsCenter);
            childMatchRotation.SetTarget(owner.RenderContainer.transform, ZeroedAxis.XZ);
            // Example: sizeMax 4 × multiplier 1.5 × ratio 0.015 gives a uniform scale of 0.09.
            spriteRenderer.transform.localScale =
                Vector3.one * sizeMax * forwardIndicatorScaleMultiplier * MaxZoomScaleRatio;
            spriteRenderer.gameObject.SetActive(true);
        }

        /// <summary>
        /// Nothing changes unless the sprite object has a RenderLayerElement. When both objects
        /// have one, the sprite's element is parented to the render container's element.
        /// </summary>
        private void SetupRenderLayerElement(UniversalMapLocatable locatable, GameObject tooltipObj)
        {
            if (!tooltipObj.TryGetComponent(out RenderLayerElement childRenderLayer))
                return;
            if (locatable.RenderContainer.TryGetComponent(out RenderLayerElement parentRenderLayer))
                childRenderLayer.SetElementParent(parentRenderLayer);
        }
    }
}
