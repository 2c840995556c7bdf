/*
 * Publishes a texture to the global shader property _FoVVideoTex. Awake picks a starting texture
 * from the first one present: the explicit texture, then the material's main texture, then the
 * renderer's material main texture. LoadTexture switches on per-frame publishing in Update, which
 * keeps following the renderer's current main texture. ClearTexture publishes null and stops the
 * updates.
 */
using UnityEngine;

namespace _Absorber.Infrastructure.Utility.VideoStream
{
	public class LoadTextureForFov : MonoBehaviour
	{
		[SerializeField] private Material targetMaterial;
		[SerializeField] private Texture targetTexture;
		[SerializeField] private Renderer targetRenderer;
		private static readonly int VideoTexId = Shader.PropertyToID("_FoVVideoTex");
		private Texture _activeTexture;
		private bool _updateTexture;

		public void LoadTexture()
		{
			_updateTexture = true;
		}

		/// <summary>
		/// This also drops the texture chosen in Awake. With no renderer set, a later LoadTexture
		/// publishes null every frame.
		/// </summary>
		public void ClearTexture()
		{
			_activeTexture = null;
			Shader.SetGlobalTexture(VideoTexId, _activeTexture);

			_updateTexture = false;
		}

		private void Awake()
		{
			if (targetTexture != null)
			{
				_activeTexture = targetTexture;
			}
			else if (targetMaterial != null && targetMaterial.mainTexture != null)
			{
				_activeTexture = targetMaterial.mainTexture;
			}
			else if (targetRenderer != null && targetRenderer.material != null && targetRenderer.material.mainTexture != null)
			{
				_activeTexture = targetRenderer.material.mainTexture;
			}
		}

		private void OnDestroy()
		{
			_activeTexture = null;
		}

		public void Update()
		{
			if (!_updateTexture)
			{
				return;
			}

			// The main texture is re-read every frame, so a texture swapped on the renderer
			// reaches shaders on the next Update.
			if (targetRenderer != null && _activeTexture != targetRenderer.material.mainTexture)
			{
				_activeTexture = targetRenderer.material.mainTexture;
			}

			Shader.SetGlobalTexture(VideoTexId, _activeTexture);
		}
	}
}
