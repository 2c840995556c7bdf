/*
 * Makes a UI Toolkit element resizable by dragging. Up to eight ResizablePanelHitbox children, one
 * per direction and toggled through the UXML boolean attributes, sit in two overlay layers, while
 * user children go into a separate content element. BeginResize and EndResize snapshot the current
 * rect into _lastPosition, and ResizeByAnchors works from that snapshot: it grows or shrinks each
 * anchored axis, clamps it to the element's min and max style, and writes the result back as
 * inline left, top, width and height, filtered by the ResizablePanelProperties flags. Maximizing
 * stretches the panel over its parent and hides the hitboxes, and the stored rect is what a later
 * restore returns to.
 */
using System;
using System.Collections.Generic;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Components.Layout.ResizablePanel
{
    [UxmlElement]
    public partial class ResizablePanel : VisualElement, IDisposable
    {
        /// <summary>
        /// Flags choosing which of left/top, width and height ApplyResize writes; all three are set
        /// by default.
        /// </summary>
        private ResizablePanelProperties _resizablePanelProperties =
            ResizablePanelProperties.Height | ResizablePanelProperties.Width | ResizablePanelProperties.Position;

        /// <summary>
        /// Holds at most one live hitbox per direction; the UXML getters below report a hitbox as
        /// enabled exactly when its direction is a key here.
        /// </summary>
        private readonly Dictionary<ResizablePanelHitboxDirection, ResizablePanelHitbox> _renderedInternalHitboxes =
            new();

        /// <summary>
        /// Assigned twice in the constructor, so once construction ends it points at _content, and
        /// children added from outside land there instead of beside the hitbox layers.
        /// </summary>
        public override VisualElement contentContainer { get; } 

        public VisualElement ResizeTarget => this;

        public bool IsMaximized { get; private set; }

        /// <summary>
        /// Last committed rect in parent-local coordinates; the default rect counts as nothing
        /// recorded yet, which the ResizablePanelProperties setter relies on.
        /// </summary>
        private Rect _lastPosition;

        public event Action HitboxResizeStarted;
        public event Action HitboxResizeEnded;
        public event Action<bool> MaximizedChanged;
        
        #region UXML
        
        [UxmlAttribute]
        public ResizablePanelProperties ResizablePanelProperties
        {
            get => _resizablePanelProperties;
            set
            {
                _resizablePanelProperties = value;
                // Reapplies the stored rect so a flag change takes effect at once; this is skipped
                // until a rect has been recorded.
                if (_lastPosition != default)
                    Utils.ApplyResize(ResizeTarget, value, _lastPosition);
            }
        }
        
        [UxmlAttribute]
        public bool TopLeftHitbox
        {
            get => _renderedInternalHitboxes.ContainsKey(ResizablePanelHitboxDirection.TopLeft);
            set => SetHitboxEnablement(ResizablePanelHitboxDirection.TopLeft, value);
        }

        [UxmlAttribute]
        public bool TopCenterHitbox
        {
            get => _renderedInternalHitboxes.ContainsKey(ResizablePanelHitboxDirection.TopCenter);
            set => SetHitboxEnablement(ResizablePanelHitboxDirection.TopCenter, value);
        }

        [UxmlAttribute]
        public bool TopRightHitbox
        {
            get => _renderedInternalHitboxes.ContainsKey(ResizablePanelHitboxDirection.TopRight);
            set => SetHitboxEnablement(ResizablePanelHitboxDirection.TopRight, value);
        }

        [UxmlAttribute]
        public bool LeftHitbox
        {
            get => _renderedInternalHitboxes.ContainsKey(ResizablePanelHitboxDirection.Left);
            set => SetHitboxEnablement(ResizablePanelHitboxDirection.Left, value);
        }

        [UxmlAttribute]
        public bool RightHitbox
        {
            get => _renderedInternalHitboxes.ContainsKey(ResizablePanelHitboxDirection.Right);
            set => SetHitboxEnablement(ResizablePanelHitboxDirection.Right, value);
        }

        [UxmlAttribute]
        public bool BottomLeftHitbox
        {
            get => _renderedInternalHitboxes.ContainsKey(ResizablePanelHitboxDirection.BottomLeft);
            set => SetHitboxEnablement(ResizablePanelHitboxDirection.BottomLeft, value);
        }

        [UxmlAttribute]
        public bool BottomCenterHitbox
        {
            get => _renderedInternalHitboxes.ContainsKey(ResizablePanelHitboxDirection.BottomCenter);
            set => SetHitboxEnablement(ResizablePanelHitboxDirection.BottomCenter, value);
        }

        [UxmlAttribute]
        public bool BottomRightHitbox
        {
            get => _renderedInternalHitboxes.ContainsKey(ResizablePanelHitboxDirection.BottomRight);
            set => SetHitboxEnablement(ResizablePanelHitboxDirection.BottomRight, value);
        }


        #endregion
        
        /// <summary>
        /// Edge and corner hitboxes live in separate overlay layers that ignore picking themselves,
        /// so only the hitboxes inside them catch the pointer.
        /// </summary>
        private readonly VisualElement _edgeHitboxes = new VisualElement().SetPickingMode(PickingMode.Ignore);
        private readonly VisualElement _cornerHitboxes = new VisualElement().SetPickingMode(PickingMode.Ignore);
        
        private readonly VisualElement _content =new VisualElement().SetPickingMode(PickingMode.Ignore);

        public ResizablePanel()
        {
            // Pointing contentContainer at the panel itself first makes AddChildren attach the
            // three layers directly to it. Corners are added last, so they draw and pick above the
            // edges where the two overlap.
            contentContainer = this;
            
            this.SetPickingMode(PickingMode.Ignore)
                .AddClass(Style_ResizablePanel.ResizePanelRoot)
                .AddChildren(_content.AddClass(Style_ResizablePanel.Content),
                    _edgeHitboxes.AddClass(Style_ResizablePanel.Hitboxes),
                    _cornerHitboxes.AddClass(Style_ResizablePanel.Hitboxes));

            // From here on, Add on the panel goes to _content.
            contentContainer = _content;
        }

        /// <summary>
        /// Disposes every hitbox before emptying both layers and the map, which leaves every Hitbox
        /// attribute reading false until it is set again.
        /// </summary>
        public void ResetHitboxes()
        {
            foreach (var (_, hitbox) in _renderedInternalHitboxes)
                hitbox.Dispose();

            _edgeHitboxes.Clear();
            _cornerHitboxes.Clear();
            
            _renderedInternalHitboxes.Clear();
        }

        public void SetMaximized(bool newIsMaximized, Rect? newPosition = null, bool isVolatile = false)
        {
            // Does nothing, and raises no MaximizedChanged event, when the state does not change.
            if (newIsMaximized == IsMaximized) return;

            IsMaximized = newIsMaximized;

            if (newIsMaximized)
            {
                // Captures the current rect before the full-size styles overwrite it, so a later
                // restore without newPosition returns here.
                RecalculateBounds();
                
                _edgeHitboxes.DisplayNone();
                _cornerHitboxes.DisplayNone();
                
                // Pins the panel at the parent's origin and stretches it to full size, regardless
                // of the ResizablePanelProperties flags.
                ResizeTarget.Position(0, 0).FullWidth().FullHeight();
            }
            else
            {
                _edgeHitboxes.DisplayFlex();
                _cornerHitboxes.DisplayFlex();

                // A volatile restore shows newPosition but keeps the remembered rect; otherwise
                // newPosition, if given, becomes the new remembered rect.
                if (!isVolatile)
                    _lastPosition = newPosition ?? _lastPosition;
                
                ResizeTarget.ApplyResize(ResizablePanelProperties, newPosition ?? _lastPosition);
            }

            // Raised only after the layout styles and hitbox visibility have been updated.
            MaximizedChanged?.Invoke(newIsMaximized);
        }

        /// <summary>
        /// Requires the panel to have a parent; returns the parent's bounds in that parent's own
        /// parent space.
        /// </summary>
        public Rect ResizeArea()
        {
            return ResizeTarget.parent.localBound;
        }

        /// <summary>
        /// Snapshots the rect so that drag deltas apply from where the drag began.
        /// </summary>
        public void BeginResize()
        {
            RecalculateBounds();

            HitboxResizeStarted?.Invoke();
        }

        public void EndResize()
        {
            RecalculateBounds();

            HitboxResizeEnded?.Invoke();
        }

        /// <summary>
        /// Position comes from the resolved left and top, where auto, none and percent offsets
        /// count as 0; size comes from the laid-out bounds.
        /// </summary>
        public void RecalculateBounds()
        {
            _lastPosition = new Rect(
                new Vector2(
                    Utils.OffsetFromStyle(ResizeTarget.resolvedStyle.left),
                    Utils.OffsetFromStyle(ResizeTarget.resolvedStyle.top)
                ),
                ResizeTarget.localBound.size);
        }

        /// <summary>
        /// Each anchor tells how the size change is split on its axis: 0 keeps the min edge fixed,
        /// 1 keeps the max edge fixed, and null leaves the axis untouched. Non-volatile calls
        /// commit the result to _lastPosition, so their deltas are incremental; volatile calls
        /// leave it as it was, so rawDelta must be the total since the last commit.
        /// </summary>
        public void ResizeByAnchors(float? anchorX, float? anchorY, Vector2 rawDelta, bool isVolatile = false)
        {
            var resizeX = Utils.ResizeAxis(anchorX, _lastPosition.width, rawDelta.x,
                ResizeTarget.resolvedStyle.minWidth, ResizeTarget.resolvedStyle.maxWidth);
            var resizeY = Utils.ResizeAxis(anchorY, _lastPosition.height, rawDelta.y,
                ResizeTarget.resolvedStyle.minHeight, ResizeTarget.resolvedStyle.maxHeight);

            // For each ResizeAxis result, x is the shift of the min edge and y is the new size.
            var bounds = new Rect(_lastPosition.x + resizeX.x, _lastPosition.y + resizeY.x,
                resizeX.y, resizeY.y);

            // Resizing a maximized panel restores it at the computed bounds instead, measured from
            // the rect captured when it was maximized; SetMaximized then applies them.
            if (IsMaximized)
            {
                SetMaximized(false, bounds, isVolatile);
                return;
            }
            
            if (!isVolatile)
                _lastPosition = bounds;

            Utils.ApplyResize(ResizeTarget, ResizablePanelProperties, bounds);
        }

        private void SetHitboxEnablement(ResizablePanelHitboxDirection hitboxDirection, bool show)
        {
            // Corner directions live in the corner layer and all others in the edge layer.
            var isCorner = hitboxDirection is ResizablePanelHitboxDirection.BottomRight or
                ResizablePanelHitboxDirection.BottomLeft or ResizablePanelHitboxDirection.TopRight
                or ResizablePanelHitboxDirection.TopLeft;

            switch (show)
            {
                // If the direction is already shown, the existing hitbox is kept; adding a second
                // one would make Dictionary.Add throw.
                case true when _renderedInternalHitboxes.ContainsKey(hitboxDirection):
                    return;
                
                case true:
                {
                    var hitbox = new ResizablePanelHitbox(this, hitboxDirection);
                    
                    // Events are bound before the hitbox is attached and registered.
                    hitbox.BindEvents();
                    if (isCorner)
                        _cornerHitboxes.Add(hitbox);
                    else
                        _edgeHitboxes.Add(hitbox);
                    
                    _renderedInternalHitboxes.Add(hitboxDirection, hitbox);
                    break;
                }
                
                case false:
                {
                    // Hiding a direction that has no hitbox does nothing.
                    if (!_renderedInternalHitboxes.TryGetValue(hitboxDirection, out var hitbox))
                        return;
                    
                    hitbox.Dispose();
                    if (isCorner)
                        _cornerHitboxes.Remove(hitbox);
                    else
                        _edgeHitboxes.Remove(hitbox);
                    
                    _renderedInternalHitboxes.Remove(hitboxDirection);
                    break;
                }
            }
        }

        public void Dispose()
        {
            ResetHitboxes();

            // Drops all MaximizedChanged subscribers after the hitboxes are disposed.
            MaximizedChanged = null;
        }
    }

    /// <summary>
    /// Static helpers for the panel: reading offsets from styles, per-axis resize math, and writing
    /// a rect back as inline styles.
    /// </summary>
    internal static class Utils
    {
        public static float OffsetFromStyle(StyleLength offset)
        {
            // Auto, none and percent offsets read as 0 and pixel offsets as their value; any other
            // unit throws.
            return offset.value.IsAuto() || offset.value.IsNone()
                ? 0
                : offset.value.unit switch
                {
                    LengthUnit.Pixel => offset.value.value,
                    LengthUnit.Percent => 0,
                    _ => throw new ArgumentOutOfRangeException()
                };
        }

        /// <summary>
        /// Math helper for resizable panel resizing.
        /// </summary>
        public static Vector2 ResizeAxis(float? anchor, 
            float currentSize, 
            float rawDelta,
            StyleFloat minSize,
            StyleFloat maxSize)
        {
            // Has no anchor: Element is positioned absolute on this axis
            if (anchor == null ) 
                return new Vector2(0, currentSize);
        
            // Has anchor: Resize in direction of the anchor (pivot when resizing the other direction).
            var newSize = ClampSizeToStyle(currentSize + rawDelta, minSize, maxSize);
            // Example: width 200 and rawDelta 50 with no min or max give size 250. Anchor 1 shifts
            // the min edge by -50 so the far edge stays put, anchor 0 shifts nothing, and anchor
            // 0.5 shifts by -25 so the panel grows evenly. With maxWidth 220 the size clamps to
            // 220, and anchor 1 shifts by -20.
            return new Vector2((currentSize - newSize) * anchor.Value,  newSize);
        }

        /// <summary>
        /// Each flag is checked on its own, and Position drives both left and top. A cleared flag
        /// sets that property to StyleKeyword.None instead of the rect value: with only Width set,
        /// width gets newBounds.width and left, top and height get None.
        /// </summary>
        public static void ApplyResize(this VisualElement resizeTarget, ResizablePanelProperties properties, Rect newBounds)
        {
            resizeTarget.style.left =
                (properties & ResizablePanelProperties.Position) != 0 ? newBounds.x : StyleKeyword.None;
            resizeTarget.style.top = (properties & ResizablePanelProperties.Position) != 0
                ? newBounds.y
                : StyleKeyword.None;
            resizeTarget.style.width =
                (properties & ResizablePanelProperties.Width) != 0 ? newBounds.width : StyleKeyword.None;
            resizeTarget.style.height =
                (properties & ResizablePanelProperties.Height) != 0 ? newBounds.height : StyleKeyword.None;
        }
        
        /// <summary>
        /// The Undefined keyword means an explicit value is set, and that value is returned. Null,
        /// Auto, None and Initial fall back to autoSize, and any other keyword throws.
        /// </summary>
        internal static float SizeFromStyleFloat(StyleFloat length, float autoSize)
        {
            return length.keyword switch
            {
                StyleKeyword.Undefined => length.value,
                StyleKeyword.Null => autoSize,
                StyleKeyword.Auto => autoSize,
                StyleKeyword.None => autoSize,
                StyleKeyword.Initial => autoSize,
                _ => throw new ArgumentOutOfRangeException()
            };
        }
        
        /// <summary>
        /// Unset limits become float.MinValue or float.MaxValue, so only explicit min and max
        /// styles constrain the size.
        /// </summary>
        private static float ClampSizeToStyle(float idealSize, StyleFloat minSize, StyleFloat maxSize)
        {
            return Mathf.Clamp(idealSize, SizeFromStyleFloat(minSize, float.MinValue), SizeFromStyleFloat(maxSize, float.MaxValue));
        }
    }
}
