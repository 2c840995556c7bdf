/*
 * Renders the main camera into an off-screen RenderTexture and shows it, or another camera's
 * active texture, as the background of a UI Toolkit element. Bind needs the root's dataSource to
 * be CanvasToTextureRaycasterData and needs an ancestor MapViewController. It builds a clipping
 * element holding a 16:9 texture element and points the main camera at the new texture. On the
 * first layout it publishes the texture and its on-screen rectangles to the raycast data.
 * MapCameraChanged swaps which texture is shown, and Unbind clears the raycast data, detaches the
 * camera and releases the texture.
 */
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Utility.MathUtils;
using Microsoft.Extensions.Logging;
using System;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UIElements;
using ZLogger;

namespace _Absorber.AppUI.Components.Composite.MainView.MapView.Controllers
{
    [AbsLog]
    public partial class MapViewTextureController : IUlinkController
    {
        private VisualElement _controllerRoot;
        private VisualElement _clippingElement;
        private VisualElement _textureElement;
        private MapViewController _mapViewController;
        /// <summary>
        /// Shared base settings for the map texture, built once on first use; as a struct, each
        /// read through workingTextureDescriptor yields a copy that Bind can resize freely.
        /// </summary>
        private static readonly Lazy<RenderTextureDescriptor> RenderTextureDescriptorFactory = new(() =>
            new RenderTextureDescriptor
            {
                autoGenerateMips = false,
                bindMS = false,
                colorFormat = RenderTextureFormat.ARGB32,
                depthBufferBits = 16,
                dimension = TextureDimension.Tex2D,
                enableRandomWrite = true,
                height = RenderTextureHeight,
                width = RenderTextureWidth,
                memoryless = RenderTextureMemoryless.None,
                msaaSamples = 1,
                volumeDepth = 1,
                sRGB = true,
                useMipMap = false,
                vrUsage = VRTextureUsage.None
            });
        
        private RenderTexture _defaultTexture;
        private CanvasToTextureRaycasterData _raycastData;
        private Camera _camera;
        private Camera MainCamera => _camera ?? (_camera = Camera.main);
        private static RenderTextureDescriptor workingTextureDescriptor => RenderTextureDescriptorFactory.Value;
        
        private const int RenderTextureWidth = 1920;
        private const int RenderTextureHeight = 1080;
        /// <summary>
        /// Used both to derive the texture height from the screen width and to size the texture
        /// element from the root's height.
        /// </summary>
        private const float AspectRatio = 16f / 9f;

        public bool RuntimeOnly { get; }
        public void OnSerialize(VisualElement element)
        {
            _controllerRoot = element;
        }

        public void Bind()
        {
            if (!Application.isPlaying)
                return;
            

            if(_controllerRoot?.dataSource is CanvasToTextureRaycasterData canvasToTextureRaycasterData)
                _raycastData = canvasToTextureRaycasterData;
            else
            {
                Logger.ZLogError($"Could not get CanvasToTextureRaycasterData from document!");
                return;
            }
            
            _mapViewController = MapViewController.GetParentMapViewController(_controllerRoot);

            if (_mapViewController == null)
            {
                Logger.ZLogError($"Could not locate a parent MapViewController - please make sure your hierarchy has one above this controller!");
                return;
            }
            
            _mapViewController.MapCameraChanged += SetTextureFromCamera;

            _clippingElement = new VisualElement()
                .SetPickingMode(PickingMode.Ignore);
            _clippingElement.RegisterCallback<GeometryChangedEvent>(ClippingElementGeometryChanged);
            _controllerRoot.AddChild(_clippingElement);

            _textureElement = new VisualElement()
                .SetPickingMode(PickingMode.Ignore);

            _clippingElement.AddChildren(_textureElement);
            // Hidden overflow with centred items crops a texture element wider than the root
            // equally on both sides instead of squeezing it.
            _clippingElement
                .OverflowHidden()
                .AlignItemsCenter()
                .FlexGrow(1);

            
            var descriptor = workingTextureDescriptor;
            // Height follows the screen width at 16:9; for example, 1920 gives 1080, and 1366
            // gives 768 after truncating 768.375.
            descriptor.width = Screen.width;
            descriptor.height = (int)(descriptor.width / AspectRatio);

            _defaultTexture = new RenderTexture(descriptor)
            {
                name = "UIToolKit Map Texture",
            };

            MainCamera.targetTexture = _defaultTexture;
            
            SetTextureFromCamera(MainCamera);
            // Sizing waits for the root's first layout, because its height is unknown before then;
            // for example, a 600-pixel-high root gives a texture element about 1066.7 wide.
            _controllerRoot.RegisterCallbackOnce<GeometryChangedEvent>(evt =>
            {
                _raycastData.TargetTexture = _defaultTexture;
                // This controller's raycast data becomes the static PrimaryData.
                CanvasToTextureRaycasterData.PrimaryData = _raycastData;
                _textureElement
                    .Width(evt.newRect.height * AspectRatio)
                    .Height(evt.newRect.height);
                // The rectangles are read a frame later so that the texture element's worldBound
                // reflects the size just set.
                _textureElement.DelayOneFrame(() => ClippingElementGeometryChanged());
            });
        }

        public void Unbind()
        {
            if (_raycastData != null)
            {
                _raycastData.RenderRect = null;
                _raycastData.PanelRect = null;
                _raycastData.TargetTexture = null;
            }

            // The camera target is cleared only if it still points at this controller's texture,
            // which leaves any other assignment alone.
            if (_defaultTexture != null && MainCamera != null && MainCamera.targetTexture == _defaultTexture)
                MainCamera.targetTexture = null;

            _defaultTexture?.Release();
            _controllerRoot?.UnregisterCallback<GeometryChangedEvent>(ClippingElementGeometryChanged);
            _controllerRoot?.Remove(_clippingElement);
            _clippingElement?.Clear();
            _clippingElement = null;
            _textureElement?.Background(StyleKeyword.Null);
            _textureElement = null;
            
            if (_mapViewController != null)
                _mapViewController.MapCameraChanged -= SetTextureFromCamera;
        }

        private void SetTextureFromCamera(Camera targetCamera)
        {
            // The main camera, or a camera without a created active texture, falls back to the
            // default texture, which the main camera renders into.
            if (targetCamera == MainCamera
                || targetCamera.activeTexture == null
                || !targetCamera.activeTexture.IsCreated())
            {
                _textureElement?.Background(_defaultTexture);
                return;
            }

            _textureElement?.Background(targetCamera.activeTexture);
        }
        
        private void ClippingElementGeometryChanged(GeometryChangedEvent evt = null)
        {
            if (_raycastData == null || _textureElement == null)
                return;
            
            // The render rectangle is at least 10 by 10; for example, a collapsed 0 by 0 texture
            // element reports 10 by 10 at the same position. PanelRect is the bounds of the whole
            // panel.
            _raycastData.RenderRect = MinRectSize(_textureElement.worldBound, new Vector2(10, 10));
            _raycastData.PanelRect = _textureElement.panel.visualTree.worldBound;
        }

        private static Rect MinRectSize(Rect rect, Vector2 minSize) => new()
        {
            position = rect.position,
            width = Math.Max(rect.width, minSize.x),
            height = Math.Max(rect.height, minSize.y)
        };
    }
}
