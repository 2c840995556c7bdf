/*
 * Produces a preview texture for one toolbox entry. It instantiates the entry's model from
 * Addressables, tags every renderer with the preview rendering layer, places the model through a
 * PreviewRenderer, and draws it once into that renderer's texture. After the first successful call
 * the renderer is cached, so later calls return the same texture without loading again. The caller
 * owns this object's lifetime, and Dispose releases both the texture and the instantiated model.
 */
using System;
using System.Threading;
using _Absorber.Infrastructure.AbsorberApp.ToolBox.ToolBoxEntry;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using ZLinq;

namespace _Absorber.Infrastructure.AbsorberApp.Previews
{
    public class ToolboxPreviewRenderer : IDisposable
    {
        /// <summary>
        /// The model spawns far from the origin with no parent. DrawPreview later moves it to its
        /// own render position.
        /// </summary>
        private static readonly InstantiationParameters DefaultParams =
            new InstantiationParameters(Vector3.one * 1000, Quaternion.identity, null);

        /// <summary>
        /// The mask is looked up by layer name on first use and then shared by every instance.
        /// </summary>
        private static readonly Lazy<RenderingLayerMask> RenderingLayerMask =
            new Lazy<RenderingLayerMask>(() => UnityEngine.RenderingLayerMask.GetMask("AssetPreview"));
        private static RenderingLayerMask previewLayerMask => RenderingLayerMask.Value;

        private PreviewRenderer _previewRenderer;
        private GameObject _previewObject;
 
        
        private readonly ToolBoxEntrySO _toolboxEntry;

        /// <summary>
        /// The handle is kept so Dispose can release the instance, even when the method returned
        /// null after cancellation.
        /// </summary>
        private AsyncOperationHandle<GameObject>? _contentHandle;

        public ToolboxPreviewRenderer(ToolBoxEntrySO entry)
        {
            _toolboxEntry = entry;
        }

        public async UniTask<RenderTexture> GetPreviewRenderAsync(CancellationToken token)
        {
            if (_previewRenderer != null)
            {
                //Early out, we already have a preview.
                return _previewRenderer.PreviewTexture;
            }
            var toolboxEntry = _toolboxEntry.GetToolBoxItem();
            // An override model on the item data takes precedence, and otherwise the blueprint's
            // model is used. If neither gives a reference, no preview is made.
            var addressableRef = toolboxEntry?.GetData() is { overrideModel: {} overrideModelData } ? overrideModelData.visual.AssetReference
                : _toolboxEntry.GetBlueprint()?.ModelData.visual.AssetReference;
            if (addressableRef == null)
            {
                return null;
            }
            _contentHandle = Addressables.InstantiateAsync(addressableRef,DefaultParams);
            await _contentHandle.Value;
            // Cancellation is checked only once loading finishes, so the instance can exist here
            // while null is returned. Dispose still releases it through the stored handle.
            if (token.IsCancellationRequested || _contentHandle.Value.Status != AsyncOperationStatus.Succeeded)
            {
                return null;
            }
            _previewObject = _contentHandle.Value.Result;
            _previewObject.hideFlags = HideFlags.DontSave;
            foreach (var rendererComponent in 
                     _previewObject.DescendantsAndSelf().OfComponent<Renderer>())
            {
                rendererComponent.renderingLayerMask = previewLayerMask.value;
            }
            _previewRenderer = new PreviewRenderer(_previewObject);

            // Without positioning data the renderer keeps its defaults: the model sits straight
            // ahead of the camera with no rotation and unit scale.
            if (_toolboxEntry.TryGetModelPreviewPositioning(out var localPosition,
                    out var localRotation,
                    out var localScale))
            {
                _previewRenderer.SetTargetPositionAndRotation(localPosition, localRotation);
                _previewRenderer.SetTargetScale(localScale);
            }
            
            //Required for screenspace UGUI canvases to behave (likely to do with unityevent timings)
            await UniTask.NextFrame(token);

            if (token.IsCancellationRequested)
            {
                return null;
            }
            _previewRenderer.DrawPreview();
            
            //There's some kind of component destruction error on the mesh if the object is hidden before drawing, so it is hidden afterwards.
            _previewObject.SetActive(false); 
            
            return _previewRenderer.PreviewTexture;
        }

        public void Dispose()
        {
            _previewRenderer?.Dispose();
            if (_contentHandle is { } handle && handle.IsValid() && handle.Result != null)
            {
                Addressables.ReleaseInstance(_contentHandle.Value);
                _contentHandle = null;
            }
           
        }
    }
}
