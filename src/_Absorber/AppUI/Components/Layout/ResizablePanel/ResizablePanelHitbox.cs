/*
 * Grab area on one edge or corner of a ResizablePanel that turns pointer drags into size changes.
 * The constructor maps the chosen direction onto a vertical and a horizontal axis setting and adds
 * the matching style classes. BindEvents must be called before it reacts to input, and Dispose
 * unbinds it again. A pointer down captures the pointer and calls BeginResize. Each move clamps
 * the pointer into the panel's ResizeArea, takes its offset from the start point and passes it to
 * ResizeByAnchors. A pointer up, or loss of capture, ends the drag with EndResize.
 */
using System;
using _Absorber.AppUI.Utility.Element;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Components.Layout.ResizablePanel;

[PublicAPI]
public class ResizablePanelHitbox : VisualElement, IDisposable
{
	private readonly ResizablePanel _resizePanel;

	/// <summary>
	/// Recorded on pointer down; every move measures the total offset from here, not a delta from
	/// the previous move.
	/// </summary>
	private Vector2 _pointerStartPosition;
	/// <summary>
	/// Start is the top or left side, End the bottom or right side, and None leaves that axis
	/// unchanged.
	/// </summary>
	private readonly AxisResize _verticalAxis;
	private readonly AxisResize _horizontalAxis;

	private bool _isActiveDrag;
	/// <summary>
	/// Stays -1 until the first drag; after a drag ends it keeps the last id while _isActiveDrag is
	/// false.
	/// </summary>
	private int  _activePointerId = -1;

	#region V

	public ResizablePanelHitbox(ResizablePanel resizePanel, ResizablePanelHitboxDirection hitboxDirection)
	{
		_resizePanel = resizePanel;

		pickingMode = PickingMode.Position;

		this.AddClass(Style_ResizablePanel.Hitbox);

		// First pass reads the row (top, middle, bottom); Left and Right have no vertical part.
		switch (hitboxDirection)
		{
			case ResizablePanelHitboxDirection.TopLeft:
			case ResizablePanelHitboxDirection.TopCenter:
			case ResizablePanelHitboxDirection.TopRight:
				_verticalAxis = AxisResize.Start;
				this.AddClass(Style_ResizablePanel.Top);
				break;
			case ResizablePanelHitboxDirection.Left:
			case ResizablePanelHitboxDirection.Right:
				_verticalAxis = AxisResize.None;
				break;
			case ResizablePanelHitboxDirection.BottomLeft:
			case ResizablePanelHitboxDirection.BottomCenter:
			case ResizablePanelHitboxDirection.BottomRight:
				_verticalAxis = AxisResize.End;
				this.AddClass(Style_ResizablePanel.Bottom);
				break;
			default:
				throw new ArgumentOutOfRangeException(nameof(hitboxDirection), hitboxDirection, null);
		}

		// Second pass reads the column (left, center, right); TopCenter and BottomCenter have no
		// horizontal part.
		switch (hitboxDirection)
		{
			case ResizablePanelHitboxDirection.TopLeft:
			case ResizablePanelHitboxDirection.Left:
			case ResizablePanelHitboxDirection.BottomLeft:
				_horizontalAxis = AxisResize.Start;
				this.AddClass(Style_ResizablePanel.Left);
				break;
			case ResizablePanelHitboxDirection.TopCenter:
			case ResizablePanelHitboxDirection.BottomCenter:
				_horizontalAxis = AxisResize.None;
				break;
			case ResizablePanelHitboxDirection.TopRight:
			case ResizablePanelHitboxDirection.Right:
			case ResizablePanelHitboxDirection.BottomRight:
				_horizontalAxis = AxisResize.End;
				this.AddClass(Style_ResizablePanel.Right);
				break;
			default:
				throw new ArgumentOutOfRangeException(nameof(hitboxDirection), hitboxDirection, null);
		}
	}

	public void BindEvents()
	{
		RegisterCallback<PointerDownEvent>(OnPointerDown);
		RegisterCallback<PointerMoveEvent>(OnPointerMove);
		RegisterCallback<PointerUpEvent>(OnPointerUp);
		RegisterCallback<PointerCaptureOutEvent>(OnPointerCaptureOut);
	}

	public void UnbindEvents()
	{
		UnregisterCallback<PointerDownEvent>(OnPointerDown);
		UnregisterCallback<PointerMoveEvent>(OnPointerMove);
		UnregisterCallback<PointerUpEvent>(OnPointerUp);
		UnregisterCallback<PointerCaptureOutEvent>(OnPointerCaptureOut);
	}

	#endregion

	#region Event Handlers

	private void OnPointerDown(PointerDownEvent e)
	{
		// A repeated down from the pointer already dragging is swallowed, so BeginResize and the
		// start position are not reset mid-drag. A down from another pointer falls through and
		// takes over the drag.
		if (_isActiveDrag && e.pointerId == _activePointerId)
		{
			e.StopImmediatePropagation();
			return;
		}

		_resizePanel.BeginResize();

		_pointerStartPosition = e.position;

		_activePointerId = e.pointerId;
		_isActiveDrag    = true;
		// Capture keeps move and up events arriving here even after the pointer leaves the thin
		// hitbox.
		this.CapturePointer(_activePointerId);

		e.StopPropagation();
	}

	private void OnPointerMove(PointerMoveEvent e)
	{
		if (!_isActiveDrag || e.pointerId != _activePointerId || !this.HasPointerCapture(_activePointerId))
			return;

		var panelHitboxRect = _resizePanel.ResizeArea();

		// Example: ResizeArea xMin 0 and xMax 800, start x 700, pointer at x 900. The pointer is
		// clamped to 800, so the offset is 100, and dragging beyond the area adds nothing.
		var panelNormalizedPosition = new Vector2
		                              (
		                               Math.Min(panelHitboxRect.xMax, Math.Max(panelHitboxRect.xMin, e.position.x)),
		                               Math.Min(panelHitboxRect.yMax, Math.Max(panelHitboxRect.yMin, e.position.y))
		                              )
		                            - _pointerStartPosition;

		// Start edges negate the offset. Dragging a left hitbox 30 units left gives an x offset of
		// -30, which becomes a resize of +30.
		var resize = new Vector2
		(
		 _horizontalAxis switch
		 {
			 AxisResize.Start => -panelNormalizedPosition.x,
			 AxisResize.End   => panelNormalizedPosition.x,
			 _                => 0f
		 },
		 _verticalAxis switch
		 {
			 AxisResize.Start => -panelNormalizedPosition.y,
			 AxisResize.End   => panelNormalizedPosition.y,
			 _                => 0f
		 }
		);

		// The anchor is 1 for a Start edge, 0 for an End edge and null for an axis this hitbox
		// does not move.
		_resizePanel.ResizeByAnchors
		(
		 _horizontalAxis switch
		 {
			 AxisResize.Start => 1f,
			 AxisResize.End   => 0f,
			 AxisResize.None  => null,
			 _                => throw new ArgumentOutOfRangeException()
		 },
		 _verticalAxis switch
		 {
			 AxisResize.Start => 1f,
			 AxisResize.End   => 0f,
			 AxisResize.None  => null,
			 _                => throw new ArgumentOutOfRangeException()
		 },
		 resize
		);

		e.StopPropagation();
	}

	private void OnPointerUp(PointerUpEvent e)
	{
		// Ups from other pointers, or arriving after capture was lost, are ignored.
		if (!_isActiveDrag || _activePointerId != e.pointerId || !this.HasPointerCapture(_activePointerId))
			return;

		_resizePanel.EndResize();

		// Cleared before ReleasePointer so the capture-out event that follows sees no active drag
		// and does not call EndResize a second time.
		_isActiveDrag = false;
		this.ReleasePointer(_activePointerId);

		e.StopPropagation();
	}

	private void OnPointerCaptureOut(PointerCaptureOutEvent e)
	{
		// Capture taken away without a pointer up still ends the resize; the capture is already
		// gone, so nothing is released.
		if (!_isActiveDrag || _activePointerId != e.pointerId)
			return;

		_resizePanel.EndResize();

		_isActiveDrag = false;
	}

	#endregion

	/// <summary>
	/// Only unregisters the four pointer callbacks.
	/// </summary>
	public void Dispose() { UnbindEvents(); }
}
