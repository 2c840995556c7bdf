/*
 * UXML element that splits its space along one axis into a resizable primary panel and a secondary
 * area. A single hitbox sits on the primary panel's edge facing the secondary area. Setting
 * Direction chooses the flex direction, which hitbox is enabled and whether width or height is
 * resized. The two line-direction values follow the element's left-to-right state and are
 * reapplied when the locale changes. Children added before attachment wait in a detached holder;
 * on first attach, the ones carrying the primary or secondary class are moved into the two areas.
 * While a drag runs, the primary panel's maximum size is capped so the secondary area keeps its
 * minimum size.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UIElements;
using static _Absorber.AppUI.Utility.Element.VisualElementExtensions;
using static _Absorber.AppUI.Utility.Style.StyleExtensions;

namespace _Absorber.AppUI.Components.Layout.ResizablePanel.SplitPanel;

[PublicAPI]
[UxmlElement]
public partial class SplitPanel : VisualElement
{
	#region V

	/// <summary>
	/// Cached by the Direction setter; the resize handlers use it to choose between width and
	/// height.
	/// </summary>
	private bool _isHorizontal;

	private SplitPanelDirection _direction;

	[UxmlAttribute]
	public SplitPanelDirection Direction
	{
		get => _direction;
		set
		{
			_direction   = value;
			_isHorizontal = value switch
			                {
				                SplitPanelDirection.TopToBottom        => false,
				                SplitPanelDirection.BottomToTop        => false,
				                SplitPanelDirection.LeftToRight        => true,
				                SplitPanelDirection.RightToLeft        => true,
				                SplitPanelDirection.LineDirection      => true,
				                SplitPanelDirection.ReverseLineDirection => true,
				                _                                      => throw new ArgumentOutOfRangeException(nameof(value), value, null)
			                };
			this.SetFlexDirection(value switch
			                      {
				                      SplitPanelDirection.TopToBottom        => FlexDirection.Column,
				                      SplitPanelDirection.BottomToTop        => FlexDirection.ColumnReverse,
				                      SplitPanelDirection.LeftToRight        => FlexDirection.Row,
				                      SplitPanelDirection.RightToLeft        => FlexDirection.RowReverse,
				                      SplitPanelDirection.LineDirection      => this.IsLtr() ? FlexDirection.Row : FlexDirection.RowReverse,
				                      SplitPanelDirection.ReverseLineDirection => this.IsLtr() ? FlexDirection.RowReverse : FlexDirection.Row,
				                      _                                      => throw new ArgumentOutOfRangeException(nameof(value), value, null)
			                      });
			_primaryChild.ResetHitboxes();
			_primaryChild.ResizablePanelProperties = _isHorizontal ? ResizablePanelProperties.Width : ResizablePanelProperties.Height;
			switch (value)
			{
				case SplitPanelDirection.TopToBottom:
					_primaryChild.BottomCenterHitbox = true;
					break;
				case SplitPanelDirection.BottomToTop:
					_primaryChild.TopCenterHitbox = true;
					break;
				case SplitPanelDirection.LeftToRight:
					_primaryChild.RightHitbox = true;
					break;
				case SplitPanelDirection.RightToLeft:
					_primaryChild.LeftHitbox = true;
					break;
				// In a row the primary panel comes first in reading order, so its hitbox goes on
				// the trailing edge: right in left-to-right, left in right-to-left.
				case SplitPanelDirection.LineDirection:
					if (this.IsLtr())
					{
						_primaryChild.RightHitbox = true;
					}
					else
					{
						_primaryChild.LeftHitbox = true;
					}
					break;
				case SplitPanelDirection.ReverseLineDirection:
					if (this.IsLtr())
					{
						_primaryChild.LeftHitbox = true;
					}
					else
					{
						_primaryChild.RightHitbox = true;
					}
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(value), value, null);
			}
		}
	}

	/// <summary>
	/// Redirects Add calls. It is this element during construction so AddChildren places the two
	/// internal areas directly, then it is switched to the waiting list so children added
	/// afterwards land there.
	/// </summary>
	public override VisualElement contentContainer { get; }

	private readonly VisualElement _childrenWaitingList = new();
	private readonly ResizablePanel   _primaryChild     = new ResizablePanel().AddClass(Style_SplitPanel.ChildContainer, Style_SplitPanel.PrimaryContainer);
	private readonly VisualElement   _secondaryChild   = new VisualElement().SetPickingMode(PickingMode.Ignore).AddClass(Style_SplitPanel.ChildContainer, Style_SplitPanel.SecondaryContainer);

	public SplitPanel()
	{
		contentContainer = this;

		this.SetPickingMode(PickingMode.Ignore)
		    .AddClass(Style_SplitPanel.SplitPanelRoot)
		    .AddChildren(_primaryChild, _secondaryChild);

		// Direction is assigned here only when localization settings exist and a locale is
		// selected. Otherwise no flex direction or hitbox is applied until Direction is set, for
		// example from the UXML attribute.
		if (LocalizationSettings.HasSettings && LocalizationSettings.SelectedLocale != null)
		{
			LocalizationSettings.SelectedLocaleChanged += OnLocaleChange;
			Direction                                  =  SplitPanelDirection.LineDirection;
		}

		_primaryChild.HitboxResizeStarted += OnResizeStarted;
		_primaryChild.HitboxResizeEnded   += OnResizeEnded;

		contentContainer = _childrenWaitingList;
		// Once only: the first attach sorts the waiting children, and later reattachments do
		// nothing.
		RegisterCallbackOnce<AttachToPanelEvent>(Init);
	}

	private void Init(AttachToPanelEvent evt) { EmptyWaitingList(); }

	#endregion

	#region Event Handlers

	#region Resizing Event

	private void OnResizeStarted()
	{
		if (_isHorizontal)
		{
			// Example: ResizeArea width 1000 and a secondary min-width of 200 give the primary
			// panel a max width of 800 for the drag.
			_primaryChild.ResizeTarget.MaxWidth(_primaryChild.ResizeArea().width - Utils.SizeFromStyleFloat(_secondaryChild.resolvedStyle.minWidth, 0f));
		}
		else
		{
			_primaryChild.ResizeTarget.MaxHeight(_primaryChild.ResizeArea().height - Utils.SizeFromStyleFloat(_secondaryChild.resolvedStyle.minHeight, 0f));
		}
	}

	/// <summary>
	/// StyleKeyword.Null removes the inline cap, so stylesheet rules apply again once the drag
	/// ends.
	/// </summary>
	private void OnResizeEnded()
	{
		if (_isHorizontal)
		{
			_primaryChild.ResizeTarget.MaxWidth(StyleKeyword.Null);
		}
		else
		{
			_primaryChild.ResizeTarget.MaxHeight(StyleKeyword.Null);
		}
	}

	#endregion

	private void OnLocaleChange(Locale locale)
	{
		switch (Direction)
		{
			case SplitPanelDirection.LineDirection:
			case SplitPanelDirection.ReverseLineDirection:
				// The self-assignment reruns the setter, which recomputes the flex direction and
				// hitbox side against the new IsLtr result.
				Direction = Direction;
				break;
		}
	}

	#endregion

	private void EmptyWaitingList()
	{
		VisualElement primary   = null;
		VisualElement secondary = null;
		// If several children carry the same class, the last one wins.
		foreach (var v in _childrenWaitingList.Children())
		{
			if (v.HasClass(Style_SplitPanel.Primary))
				primary = v;
			else if (v.HasClass(Style_SplitPanel.Secondary))
				secondary = v;
		}

		// Moving happens after the loop because Add reparents the element out of the waiting list,
		// which would change the collection being enumerated. An area with no tagged child keeps
		// its current content.
		if (primary != null)
		{
			_primaryChild.Clear();
			_primaryChild.Add(primary);
		}

		if (secondary != null)
		{
			_secondaryChild.Clear();
			_secondaryChild.Add(secondary);
		}

		// Clearing detaches every remaining child that carried neither class.
		_childrenWaitingList.Clear();
	}
}
