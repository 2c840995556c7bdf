/*
 * Edits a tileset's placement in a popup and sends each field change to a pin edit tool as it
 * happens. Bind fills the fields from the networked tileset data, converting the axes and the
 * screen-error multiplier into UI form, and keeps those values as the initial state.
 * UpdateToolValues reverses the same conversions on the way out. OK saves the tool's metadata;
 * cancel resets it, asking for confirmation first if any field changed. Both then raise
 * ClosePressed.
 */
using System;
using _Absorber.AppUI.Builder.Elements.PopupMenus;
using _Absorber.AppUI.Components.Field.Utils.Enums;
using _Absorber.AppUI.Utility;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Popup;
using _Absorber.Infrastructure.Maps.MapSDK;
using _Absorber.Infrastructure.Popup;
using Microsoft.Extensions.Logging;
using UnityEngine;
using UnityEngine.UIElements;


namespace _Absorber.AppUI.Controllers.Popup.MenuPopup
{
	[AbsLog]
	public class TilesetAdjustmentMenuController : Ulink.Runtime.IUlinkController
	{
		private _Absorber.Infrastructure.Popup.PopupData _warningPopup;

		private TilesetAdjustmentMenuElement _menu;
		private readonly NetworkedTilesetData _initData;

		private TilesetAdjustmentMenuState _initialUiState;
		private TilesetPinEditTool         _editTool;

		public bool RuntimeOnly { get; }

		public event Action ClosePressed;

		public TilesetAdjustmentMenuController(NetworkedTilesetData initData , TilesetPinEditTool editTool)
		{
			 _initData = initData;
			_editTool  = editTool;
		}
		
		public void OnSerialize(VisualElement element)
		{
			_menu = element.Q<TilesetAdjustmentMenuElement>();
			if (_menu == null) throw new MissingVisualElement(typeof(TilesetAdjustmentMenuElement));
		}

		public void Bind()
		{
			_menu.Header.Label.text                    = _initData.tilesetName;
			_menu.Header.OnCloseButtonClicked          += OnCancelClicked;
			
			// Scale is read from the x component only, so a non-uniform model scale appears as its
			// x value.
			_initialUiState = new TilesetAdjustmentMenuState()
			{
				Position = UnswizzleLocationVector(_initData.translationOffset),
				Rotation = UnswizzleRotationVector(_initData.rotationOffsetEuler),
				Scale    = _initData.ModelScale.x,
				Resolution = ScreenErrorToDropDownId(_initData.ssMult)
			};

			// The values are set without notify and before the callbacks are registered, so
			// loading them does not send a SetData call to the edit tool.
			_menu.LocationAdjustmentElement.SetValueWithoutNotify(_initialUiState.Position);
			_menu.DegreeAdjustmentElement.SetValueWithoutNotify(_initialUiState.Rotation);
			_menu.ScaleField.SetValueWithoutNotify(_initialUiState.Scale);
			_menu.QualityDropdown.SetValueWithoutNotify(_initialUiState.Resolution);

			_menu.LocationAdjustmentElement.RegisterValueChangedCallback(OnLocationOffsetUpdated);
			_menu.DegreeAdjustmentElement.RegisterValueChangedCallback(OnRotationOffsetChanged);
			_menu.QualityDropdown.RegisterValueChangedCallback(OnQualityUpdated);
			_menu.ScaleField.RegisterValueChangedCallback(OnScaleUpdated);
			_menu.ScaleField.SetEnabled(false);
			_menu.Footer.CancelButton.clicked          += OnCancelClicked;
			_menu.Footer.OkButton.clicked              += OnOkClicked;
			_menu.Footer.CancelButtonLocalizedText     =  Locale_Buttons.Cancel;
			_menu.Footer.OkButtonLocalizedText         =  Locale_Buttons.Save;
		}

		public void Unbind()
		{
			// Once the tool is cleared, later OK, cancel or update paths skip their tool calls
			// through the null-conditional operator.
			_editTool = null;
			_menu.Header.OnCloseButtonClicked          -= OnCancelClicked;
			_menu.LocationAdjustmentElement.UnregisterValueChangedCallback(OnLocationOffsetUpdated);
			_menu.DegreeAdjustmentElement.UnregisterValueChangedCallback(OnRotationOffsetChanged);
			_menu.QualityDropdown.UnregisterValueChangedCallback(OnQualityUpdated);
			_menu.ScaleField.UnregisterValueChangedCallback(OnScaleUpdated);
			_menu.Footer.CancelButton.clicked          -= OnCancelClicked;
			_menu.Footer.OkButton.clicked              -= OnOkClicked;
		}

		private void OnOkClicked()
		{
			_editTool?.SaveMetaData();
			ClosePressed?.Invoke();
		}

		private void OnCancelClicked()
		{
			var current = new TilesetAdjustmentMenuState()
			{
				Position = _menu.LocationAdjustmentElement.value , Rotation = _menu.DegreeAdjustmentElement.value , Scale = _menu.ScaleField.value , Resolution = _menu.QualityDropdown.value,
			};
			
			// Any difference from the snapshot taken in Bind, including quality, opens a discard
			// warning whose OK runs PerformCancel. A warning that is still open is closed first.
			if (current != _initialUiState)
			{
				_warningPopup?.Close();
				_warningPopup = new MessagePopup().SetContent(Locale_Warnings.DiscardEdit).PerformOnOk(PerformCancel).SetOkButton(Locale_Buttons.Ok).SetCancelButton(Locale_Buttons.Cancel , false);
				_warningPopup.Show();
			}
			else
			{
				PerformCancel();
			}
			
		}

		private void PerformCancel()
		{
			_initialUiState = default;
			_editTool?.ResetMetaData();
			ClosePressed?.Invoke();
		}


		private void OnQualityUpdated(ChangeEvent<Quality> evt)
		{
			UpdateToolValues();
		}

		private void OnRotationOffsetChanged(ChangeEvent<Vector3> evt)
		{
			UpdateToolValues();
		}

		private void OnLocationOffsetUpdated(ChangeEvent<Vector3> evt)
		{
			UpdateToolValues();
		}
		
		private void OnScaleUpdated(ChangeEvent<float> evt)
		{
			UpdateToolValues();
		}

		private void UpdateToolValues()
		{
			
			var ssMult = DropDownIdToScreenError(_menu.QualityDropdown.value);
			
			_editTool?.SetData(
				SwizzleLocationVector(_menu.LocationAdjustmentElement.value),
				ssMult ,
				SwizzleRotationVector(_menu.DegreeAdjustmentElement.value),
				_menu.ScaleField.value
			);
		}
		
		/// <summary>
		/// Maps each quality level to the screen-error multiplier sent to the tool, with larger
		/// numbers for lower quality. An undefined enum value throws.
		/// </summary>
		private static int DropDownIdToScreenError(Quality quality)
		{
			switch (quality)
			{
				case Quality.Ultra:  return 2;
				case Quality.High:   return 4;
				case Quality.Medium: return 16;
				case Quality.Low:    return 64;
				default:             throw new ArgumentOutOfRangeException(nameof(quality) , quality , null);
			}
		}
		
		/// <summary>
		/// Converts UI axes to tool axes, so (x, y, z) becomes (y, z, x). UnswizzleLocationVector
		/// is its inverse: UI (1, 2, 3) goes out as (2, 3, 1) and comes back as (1, 2, 3).
		/// </summary>
		private static Vector3 SwizzleLocationVector(Vector3 loc)
		{
			return new Vector3(loc.y , loc.z , loc.x);
		}

		/// <summary>
		/// Rotation also negates two axes. UI (10, 20, 30) becomes (-20, 30, -10), and
		/// UnswizzleRotationVector turns that back into (10, 20, 30).
		/// </summary>
		private static Vector3 SwizzleRotationVector(Vector3 rot)
		{
			return new Vector3(-rot.y , rot.z , -rot.x); // weird invert that negates. don't question it.
		}


		private static Vector3 UnswizzleLocationVector(Vector3 loc)
		{
			return new Vector3(loc.z , loc.x , loc.y);
		}

		private static Vector3 UnswizzleRotationVector(Vector3 rot)
		{
			return new Vector3(-rot.z , -rot.x , +rot.y); // weird invert that negates. don't question it.
		}

		/// <summary>
		/// Takes the base-4 logarithm and truncates it to an enum value, so each factor of 4 raises
		/// the value by one. For example, 2 gives 0.5, which truncates to 0. Zero or negative input
		/// returns Ultra without taking a logarithm.
		/// </summary>
		private static Quality ScreenErrorToDropDownId(float screenError)
		{
			if (screenError <= 0.0f) return Quality.Ultra;
			return (Quality)(int)(Mathf.Log(screenError) / Mathf.Log(4f));
		}
	}
}
