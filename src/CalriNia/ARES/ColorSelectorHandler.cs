using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEngine;

namespace CalriNia.ARES
{
	/// <summary>
	/// A row of colour buttons. Button i selects colour i of the palette, shows its highlight and
	/// tells listeners the colour.
	/// </summary>
	public class ColorSelectorHandler : MonoBehaviour
	{
		[SerializeField]
		private List<CalriNiaAction> _colorButtons = new List<CalriNiaAction>();

		[SerializeField]
		private List<GameObject> _selectionHighlights = new List<GameObject>();

		[SerializeField]
		private List<Color> _colors = new List<Color>();

		public event Action<Color> ColorSelectionChanged;

		public int SelectedIndex { get; private set; }

		protected virtual void Awake()
		{
			for (int i = 0; i < _colorButtons.Count; i++)
			{
				int index = i;
				if (_colorButtons[i] != null)
				{
					_colorButtons[i].SetAction(() => SetItemSelectionByButtonIndex(index));
				}
			}
		}

		/// <summary>
		/// An index outside the palette gives the first colour; an empty palette gives white.
		/// </summary>
		public Color GetColorFromIndex(int index)
		{
			if (_colors.Count == 0)
			{
				return Color.white;
			}

			return index >= 0 && index < _colors.Count ? _colors[index] : _colors[0];
		}

		public void SetItemSelectionByButtonIndex(int index)
		{
			SelectedIndex = index;
			for (int i = 0; i < _selectionHighlights.Count; i++)
			{
				if (_selectionHighlights[i] != null)
				{
					_selectionHighlights[i].SetActive(i == index);
				}
			}

			ColorSelectionChanged?.Invoke(GetColorFromIndex(index));
		}
	}
}
