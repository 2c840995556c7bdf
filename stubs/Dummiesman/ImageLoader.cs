// Stand-in for Dummiesman's ImageLoader (OBJ import plug-in): loads an image file into a Texture2D.
using System.IO;
using UnityEngine;

namespace Dummiesman
{
    public static class ImageLoader
    {
        /// <summary>Reads and decodes the file; null when it is missing or not an image.</summary>
        public static Texture2D LoadTexture(string path)
        {
            if (!File.Exists(path)) return null;
            var texture = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(path) };
            return texture.LoadImage(File.ReadAllBytes(path)) ? texture : null;
        }
    }
}
