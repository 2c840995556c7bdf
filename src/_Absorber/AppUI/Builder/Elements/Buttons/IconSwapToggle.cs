/*
 * A toggle whose icon follows its value. It switches between an on sprite and an off sprite, or
 * between two style classes when both classes are non-empty. Value changes reach
 * SetValueWithoutNotify, which refreshes the icon.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Buttons
{
	[UxmlElement]
	[UsedImplicitly]
	public partial class IconSwapToggle : IconToggle
	{
		[UxmlAttribute, UsedImplicitly]
		public Sprite OnIcon
		{
			get => _onIcon;
			set
			{
				_onIcon = value;
				UpdateIconState(true, value);
			}
		}
		private Sprite _onIcon;

		[UxmlAttribute, UsedImplicitly]
		public Sprite OffIcon
		{
			get => _offIcon;
			set
			{
				_offIcon = value;
				UpdateIconState(false, value);
			}
		}
		private Sprite _offIcon;

		[UxmlAttribute, UsedImplicitly]
		public string OnClass
		{
			get => _onClass.Class;
			set => SetToggleClasses(onIcon: new StyleEntry { Class = value }, offIcon: _offClass);
		}

		[UxmlAttribute, UsedImplicitly]
		public string OffClass
		{
			get => _offClass.Class;
			set => SetToggleClasses(onIcon: _onClass, offIcon: new StyleEntry { Class = value });
		}

		private void UpdateIconState(bool isOn, Sprite sprite)
		{
			// A sprite is shown only if it belongs to the current state, so setting OnIcon while
			// the toggle is off just stores it.
			if(value == isOn)
				Icon = sprite;
		}

		private StyleEntry _onClass = new();
		private StyleEntry _offClass = new();

		// ReSharper disable once UnusedMember.Global
		public IconSwapToggle() {}

		public IconSwapToggle(bool useBackground) : base(useBackground) {}

		public IconSwapToggle(Sprite offIcon, Sprite onIcon) : this()
		{
			OffIcon = offIcon;
			OnIcon = onIcon;
		}

		public IconSwapToggle SetToggleClasses(StyleEntry onIcon, StyleEntry offIcon)
		{
			_onClass = onIcon;
			_offClass = offIcon;
			// Reapply the icon for the current value so that new classes take effect at once.
			SetNewIconValue(value);
			return this;
		}

		public override void SetValueWithoutNotify(bool newValue)
		{
			base.SetValueWithoutNotify(newValue);
			SetNewIconValue(newValue);
		}

		private void SetNewIconValue(bool state)
		{
			// Class mode needs both classes to be non-empty; otherwise the on and off sprites are
			// used.
			if (_onClass.Class == string.Empty || _offClass.Class == string.Empty)
			{
				Icon = value ? OnIcon : OffIcon;
			}
			else
				SetToggleIconClass(state ? _onClass : _offClass);
		}
	}
}
