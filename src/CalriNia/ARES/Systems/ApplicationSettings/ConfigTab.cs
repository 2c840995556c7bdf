/*
 * A settings tab button that shows a localized label and an icon texture on a mesh renderer, a UI
 * image, or both, whichever is assigned.
 */
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

using UtilityBox;

namespace CalriNia.ARES.Systems.ApplicationSettings
{
	public class ConfigTab : CalriNiaGUIElement
	{
		/// <summary>
		/// The property ID is looked up once and shared by every tab.
		/// </summary>
		private static readonly int MainTex = Shader.PropertyToID("_MainTex");

		[SerializeField] private GameObject _label;
		[SerializeField][Tooltip("Optional, Either use renderer or image")] private MeshRenderer _renderer;
		[SerializeField][Tooltip("Optional, Either use renderer or image")] private Image _image;
		
		private Sprite _sprite;

		public GameObject HighlightedBackground;
		
		public void InitLabelText(LocalizedString label, Texture2D texture)
		{
			AddLocaIDToLocalizedContent(_label, label);
			if (_renderer != null)
			{
				// Unity's material property gives this renderer its own material copy, so other
				// renderers sharing the material keep their texture.
				_renderer.material.SetTexture(MainTex, texture);
			}
			if (_image != null)
			{
				// A new sprite is built from the texture unless _sprite is set, in which case the
				// image keeps its current sprite.
				_image.sprite = _sprite == null ? TextureUtil.GetSpriteFromTexture(texture) : _image.sprite;
			}
		}
	}
}
