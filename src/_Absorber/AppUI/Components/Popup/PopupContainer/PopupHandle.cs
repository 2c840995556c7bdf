/*
 * Opens, positions and closes a single popup visual. OpenPopup stores an anchor rectangle and a
 * focus flag, then goes through the base OpenHandle. The base calls OpenHandleImpl, which waits
 * for the visual's custom styles to resolve. Then, one frame later, once layout size is known, it
 * reads offset, anchor points and margin from those styles, computes where the popup's chosen
 * point meets the anchor, and clamps the result into ContainerBounds before setting left and top.
 * Closing force-closes any handles this popup owns in turn.
 */
using System;
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using _Absorber.AppUI.Components.Popup.VisualHandle;
using _Absorber.AppUI.Components.Popup.VisualHandle.Extensions;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using Microsoft.Extensions.Logging;
using UnityEngine;
using UnityEngine.UIElements;
// ReSharper disable ExplicitCallerInfoArgument

namespace _Absorber.AppUI.Components.Popup.PopupContainer
{
    [AbsLog]
    public partial class PopupHandle<TVisual> : 
        VisualHandle<TVisual>, 
        IVisualHandleContainer<PopupHandle<VisualElement>>
        where TVisual : VisualElement
    {
        #region State

        /// <summary>
        /// The result is applied directly as left and top, so this rectangle must be in the same
        /// coordinate space the popup is positioned in.
        /// </summary>
        private Rect Anchor { get; set; }
        
        private bool Focus { get; set; }
        
        /// <summary>
        /// Only the width and height of this value are used, to clamp the popup; its position is
        /// ignored.
        /// </summary>
        public Rect ContainerBounds { get; init; }
        
        public HashSet<PopupHandle<VisualElement>> OwnedHandles { get; } = new();
        
        #endregion

        #region Base Methods

        protected override void BindToVisual(TVisual visual)
        {
            visual.AddClass(Style_PopupHandle.PopupHandleRoot);
        }
        
        #endregion

        #region Handle Methods

        public bool OpenPopup(Rect anchor, bool focus = false)
        {
            Anchor = anchor;
            Focus = focus;
            
            return OpenHandle();
        }

        public bool ClosePopup()
        {
            return CloseHandle(false);
        }

        protected override bool OpenHandleImpl()
        {
            // Custom style properties can be read only after CustomStyleResolvedEvent. The extra
            // frame lets layout.size reflect those styles before the size is used. Each open
            // registers a fresh one-shot callback.
            HandleVisual
                .RegisterCallbackOnce<CustomStyleResolvedEvent>(_ =>
                {
                    if (Focus)
                    {
                        HandleVisual.focusable = true;
                        HandleVisual.Focus();
                    }
                    
                    HandleVisual.DelayOneFrame(() =>
                    {
                        // Position the popup
                        var handlePosition = PositionPopup(
                            ContainerBounds,
                            GetAnchorPoint(
                                Anchor, 
                                PopupHandleStyle.PopupHandlePointOffsetProperty.GetFromCustomStyle(HandleVisual.customStyle),
                                HandleVisual.layout.size, 
                                PopupHandleStyle.PopupHandleAnchorPointProperty.GetFromCustomStyle(HandleVisual.customStyle),
                                PopupHandleStyle.PopupHandlePointProperty.GetFromCustomStyle(HandleVisual.customStyle)
                            ),
                            HandleVisual.layout.size,
                            PopupHandleStyle.PopupMarginProperty.GetFromCustomStyle(HandleVisual.customStyle)
                        );

                        HandleVisual
                            .PositionLeft(handlePosition.x)
                            .PositionTop(handlePosition.y);
                    });
                });

            // This returns true at once, before the deferred positioning has run.
            return true;
        }

        protected override bool CloseHandleImpl()
        {
            this.ForceCloseHandles();
            
            return true;
        }
        
        #endregion

        /// <summary>
        /// This subtracts the handle point so that the handle point, not the popup's corner, lands
        /// on the anchor point plus offset. Example: anchor (100,50,80,20) with BottomLeft gives
        /// (100,70); offset (0,4) gives (100,74); a handle of size (200,120) with TopRight
        /// subtracts (200,0), giving (-100,74).
        /// </summary>
        private static Vector2 GetAnchorPoint(
            Rect anchorBounds,
            Vector2 handleOffset,
            Vector2 handleSize,
            PopupHandleAnchor anchorPoint,
            PopupHandleAnchor handlePoint)
        {
            return GetAnchorForBounds(
                    anchorBounds,
                    anchorPoint
                ) 
                + handleOffset 
                - GetAnchorForBounds(
                    new Rect(
                        Vector2.zero,
                        handleSize
                    ),
                    handlePoint
                );
        }
        
        /// <summary>
        /// Y grows downward, so Top uses position.y and Bottom adds the height. An enum value
        /// outside the nine listed cases throws.
        /// </summary>
        private static Vector2 GetAnchorForBounds(Rect bounds, PopupHandleAnchor anchorPoint)
        {
            return anchorPoint switch
            {
                PopupHandleAnchor.TopLeft => bounds.position,
                PopupHandleAnchor.TopCenter => bounds.position + new Vector2(bounds.width / 2, 0f),
                PopupHandleAnchor.TopRight => bounds.position + new Vector2(bounds.width, 0f),
                
                PopupHandleAnchor.CenterLeft => bounds.position + new Vector2(0f, bounds.height / 2),
                PopupHandleAnchor.Center => bounds.position + new Vector2(bounds.width / 2, bounds.height / 2),
                PopupHandleAnchor.CenterRight => bounds.position + new Vector2(bounds.width, bounds.height / 2),
                
                PopupHandleAnchor.BottomLeft => bounds.position + new Vector2(0f, bounds.height),
                PopupHandleAnchor.BottomCenter => bounds.position + new Vector2(bounds.width / 2, bounds.height),
                PopupHandleAnchor.BottomRight => bounds.position + new Vector2(bounds.width, bounds.height),

                _ => throw new ArgumentOutOfRangeException(nameof(anchorPoint), anchorPoint, null)
            };
        }
        
        /// <summary>
        /// Position a popup relative to the page layer.
        /// </summary>
        /// <param name="containerBounds">The bounds of the container popup's exist within</param>
        /// <param name="anchorPoint">The point the popup is anchored to.</param>
        /// <param name="handleSize">The size of the popup.</param>
        /// <param name="margin">The fixed forcedPadding from the page content window containing the popup.</param>
        /// <returns>The calculated position for the popup.</returns>
        private static Vector2 PositionPopup(
            Rect containerBounds,
            Vector2 anchorPoint,
            Vector2 handleSize,
            PopupHandleMargin margin)
        {
            // The margin is added around the popup before clamping, so the margin itself is kept
            // inside the container. Example: container 800x600, anchor (750,100), size (200,100),
            // margin 10 on each side gives bounds (740,90,220,120).
            var popupBounds = new Rect(
                anchorPoint - new Vector2(margin.Left, margin.Top),
                handleSize + new Vector2(margin.Left + margin.Right, margin.Top + margin.Bottom)
            );

            // clip to container bounds
            popupBounds.x = Math.Max(0, popupBounds.x);
            // Continuing the example, x and y stay 740 and 90, since neither is negative.
            popupBounds.y = Math.Max(0, popupBounds.y);

            var maxWidth = containerBounds.width;
            var maxHeight = containerBounds.height;
            
            // x becomes min(740, 800-220) = 580, so the right edge of the popup plus its margin
            // touches the container edge; y becomes min(90, 480) = 90.
            popupBounds.x = Math.Min(popupBounds.x, maxWidth - popupBounds.width);
            popupBounds.y = Math.Min(popupBounds.y, maxHeight - popupBounds.height);

            // This adds the margin back to get the popup's own corner: (580+10, 90+10) =
            // (590,100). The popup then spans x 590 to 790, leaving 10 to the right edge.
            return popupBounds.position + new Vector2(margin.Left, margin.Top);
        }
    }
}
