/*
 * An icon button whose image comes either from a sprite set directly or from a single swappable
 * style class kept in _iconClassHeader. It can also host a controller that is created by
 * reflection from a ControllerType attribute. The controller is bound while the element is on a
 * panel and unbound when it is detached. Setting a new type first unbinds the old controller and
 * drops its callbacks.
 */
using System;
using _Absorber.AppUI.Utility.Element;
using JetBrains.Annotations;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Buttons
{
	[UxmlElement]
	[UsedImplicitly]
	[UlinkController]
	public partial class IconButton : Button
	{
		private Sprite _icon;
		private StyleEntry _iconClassHeader;
		private IUlinkController _controller;
		private ControllerType _controllerType;

		[UxmlAttribute, UsedImplicitly] public Sprite Icon
		{
			get => _icon;
			set
			{
				_icon = value;
				this.SetImageFromSprite(value);
			}
		}

		[UsedImplicitly] public Background iconImage
		{
			get => style.backgroundImage.value;
			set { }
		}

		[UxmlAttribute, UsedImplicitly] public string IconClass
		{
			get => _iconClassHeader?.Class ?? string.Empty;
			// An empty string clears the icon class, and any other value replaces the current one.
			set => SetIconImageClass(value == string.Empty ? null : new StyleEntry { Class = value });
		}

		public IconButton() => this.AddClass(Style_Button.ButtonRoot)
			.AddClass(Style_Icon.IconRoot);
		public IconButton(Sprite sprite) : this() => Icon = sprite;

		public IconButton AddClassToIcon(params StyleEntry[] className)
		{
			// The classes are added to the button element itself.
			this.AddClass(className);
			return this;
		}

		public IconButton SetIconImageClass(StyleEntry iconClass)
		{
			// Assigning an equal entry leaves the classes as they are.
			if (_iconClassHeader == iconClass) return this;
			if (_iconClassHeader != null) this.RemoveClass(_iconClassHeader);
			_iconClassHeader = iconClass;
			if (iconClass != null) this.AddClass(iconClass);
			return this;
		}

		[UxmlAttribute] private ControllerType ControllerType
		{
			get => _controllerType;
			set
			{
				// Unbind the old controller and remove its panel callbacks before replacing it, so
				// that two controllers never answer the same attach and detach events.
				if (_controller != null)
				{
					UnregisterCallback<AttachToPanelEvent>(OnControllerPanelAttach);
					UnregisterCallback<DetachFromPanelEvent>(OnControllerPanelDetach);
					_controller.Unbind();
				}

				if (value.Type == null)
				{
					_controller = null;
					_controllerType = ControllerType.Empty;
					return;
				}

				try
				{
					_controllerType = value;
					// A type that does not implement IUlinkController gives null here, and the
					// null-conditional calls below then skip it.
					_controller = Activator.CreateInstance(_controllerType.Type) as IUlinkController;
					_controller?.OnSerialize(this);
					// Bind now only if the element is already on a panel; otherwise the attach
					// callback binds it later.
					if (panel != null) _controller?.Bind();
					RegisterCallback<AttachToPanelEvent>(OnControllerPanelAttach);
					RegisterCallback<DetachFromPanelEvent>(OnControllerPanelDetach);
				}
				catch (Exception e)
				{
					_controller = null;
					_controllerType = ControllerType.Empty;
					Debug.LogWarning($"[Ulink] Failed to initialize Ulink Controller: {e}");
				}
			}
		}

		private void OnControllerPanelAttach(AttachToPanelEvent panelEvent)
		{
			// React only to events aimed at this element itself.
			if (panelEvent.target != this) return;
			_controller?.Bind();
		}

		private void OnControllerPanelDetach(DetachFromPanelEvent panelEvent)
		{
			if (panelEvent.target != this) return;
			_controller?.Unbind();
		}
	}
}
