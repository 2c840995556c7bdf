/*
 * Turns eight palette buttons into colour picks and marks the picked one. Init must be called
 * first, because it binds each button to a colour. A click then raises ColorButtonClicked with
 * that colour and activates the matching "selected" marker object. HighlightBackground finds the
 * marker by comparing colours, so the colour bound in Init and the colour it checks for must
 * match. DisableAllHighlightedBackground and SetEnableAllButtons clear every marker, and
 * SetEnableAllButtons also switches all eight buttons on or off together.
 */
using CalriNia.VeldeLin.Definitions.UserInterface;
using System;
using UnityEngine;

namespace CalriNia.ARES.Systems.Hierarchy
{
	/// <summary>
	/// Color Palette of Slicing Plane Tool, which is representing plane colors
	/// </summary>
	public class ColorPaletteHandler : MonoBehaviour
	{
		[SerializeField] private CalriNiaAction _redButton;
		[SerializeField] private CalriNiaAction _blueButton;
		[SerializeField] private CalriNiaAction _greenButton;
		[SerializeField] private CalriNiaAction _orangeButton;
		[SerializeField] private CalriNiaAction _skyBlueButton;
		[SerializeField] private CalriNiaAction _yellowButton;
		[SerializeField] private CalriNiaAction _pinkButton;
		[SerializeField] private CalriNiaAction _purpleButton;

		[SerializeField] private GameObject _redButtonSelected;
		[SerializeField] private GameObject _blueButtonSelected;
		[SerializeField] private GameObject _greenButtonSelected;
		[SerializeField] private GameObject _orangeButtonSelected;
		[SerializeField] private GameObject _skyBlueButtonSelected;
		[SerializeField] private GameObject _yellowButtonSelected;
		[SerializeField] private GameObject _pinkButtonSelected;
		[SerializeField] private GameObject _purpleButtonSelected;

		/// <summary>
		/// The three-argument Color constructor leaves alpha at 1. For example, orange comes out
		/// near (0.953, 0.369, 0.047, 1). Init and HighlightBackground both use these two fields,
		/// so changing one changes both the emitted colour and the marker that lights up.
		/// </summary>
		private Color _orangeColor = new (243f / 255, 94f / 255, 12f / 255);
		private Color _purpleColor = new (147f / 255, 12f / 255, 243f / 255);

		/// <summary>
		/// Action for passing selected color
		/// </summary>
		public event Action<Color> ColorButtonClicked;

		/// <summary>
		/// Function, which checks which button from color palette has been clicked and return the color.
		/// </summary>
		public void Init()
		{
			// Each lambda captures a fixed colour. Sky blue, pink and purple are emitted as
			// Color.cyan, Color.magenta and _purpleColor, and listeners receive those values.
			_redButton.SetAction(() => OnButtonClicked(Color.red));
			_blueButton.SetAction(() => OnButtonClicked(Color.blue));
			_greenButton.SetAction(() => OnButtonClicked(Color.green));
			_orangeButton.SetAction(() => OnButtonClicked(_orangeColor));
			_skyBlueButton.SetAction(() => OnButtonClicked(Color.cyan));
			_yellowButton.SetAction(() => OnButtonClicked(Color.yellow));
			_pinkButton.SetAction(() => OnButtonClicked(Color.magenta));
			_purpleButton.SetAction(() => OnButtonClicked(_purpleColor));
		}

		private void OnButtonClicked(Color color)
		{
			// Listeners are notified before the highlight is applied. If a listener clears the
			// markers during the event, the highlight below still turns the clicked colour's
			// marker back on.
			ColorButtonClicked?.Invoke(color);
			HighlightBackground(color);
		}

		/// <summary>
		/// Every marker is cleared first, and then at most one is turned on, using Color's ==
		/// operator. A colour that matches none of the eight, such as Color.white, leaves all
		/// markers off.
		/// </summary>
		public void HighlightBackground(Color selectedColor)
		{
			//Disable all highlighted background
			DisableAllHighlightedBackground();

			//Highlight a background with a selected color
			if (selectedColor == Color.red)
			{
				_redButtonSelected.SetActive(true);
				return;
			}

			if (selectedColor == Color.yellow)
			{
				_yellowButtonSelected.SetActive(true);
				return;
			}

			if (selectedColor == Color.green)
			{
				_greenButtonSelected.SetActive(true);
				return;
			}

			if (selectedColor == Color.blue)
			{
				_blueButtonSelected.SetActive(true);
				return;
			}

			if (selectedColor == Color.magenta)
			{
				_pinkButtonSelected.SetActive(true);
				return;
			}

			if (selectedColor == Color.cyan)
			{
				_skyBlueButtonSelected.SetActive(true);
				return;
			}

			if (selectedColor == _orangeColor)
			{
				_orangeButtonSelected.SetActive(true);
				return;
			}

			if (selectedColor == _purpleColor)
			{
				_purpleButtonSelected.SetActive(true);
			}
		}

		public void DisableAllHighlightedBackground()
		{
			//Disable all highlighted background
			_redButtonSelected.SetActive(false);
			_blueButtonSelected.SetActive(false);
			_greenButtonSelected.SetActive(false);
			_orangeButtonSelected.SetActive(false);
			_skyBlueButtonSelected.SetActive(false);
			_yellowButtonSelected.SetActive(false);
			_pinkButtonSelected.SetActive(false);
			_purpleButtonSelected.SetActive(false);
		}

		/// <summary>
		/// The highlights are cleared even when isEnable is true, so re-enabling the buttons also
		/// drops the previous selection marker.
		/// </summary>
		public void SetEnableAllButtons(bool isEnable)
		{
			DisableAllHighlightedBackground();

			_redButton.SetEnable(isEnable);
			_blueButton.SetEnable(isEnable);
			_greenButton.SetEnable(isEnable);
			_orangeButton.SetEnable(isEnable);
			_skyBlueButton.SetEnable(isEnable);
			_yellowButton.SetEnable(isEnable);
			_pinkButton.SetEnable(isEnable);
			_purpleButton.SetEnable(isEnable);
		}
	}
}
