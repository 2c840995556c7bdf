// Stand-in for Paroxe PDF Renderer's PDFRenderer (PDF viewer plug-in): there is no rasteriser (PDFium) here, so pages render as a plain white page.
using System.Threading.Tasks;
using UnityEngine;

namespace Paroxe.PdfRenderer
{
    public class PDFRenderer
    {
        /// <summary>Fills <paramref name="texture"/> with a blank page: the text and drawings of the page are not rasterised.</summary>
        public Task RenderPageToExistingTextureCallAsync(PDFPage page, Texture2D texture)
        {
            if (page == null || texture == null) return Task.CompletedTask;
            var pixels = new Color32[texture.width * texture.height];
            for (var i = 0; i < pixels.Length; i++) pixels[i] = new Color32(255, 255, 255, 255);
            texture.SetPixels32(pixels);
            texture.Apply();
            return Task.CompletedTask;
        }
    }
}
