// Stand-in for Unity's asset import (engine internals): turns a file of the Resources folder into an engine object by its extension and the asked type.
using System;
using System.IO;

namespace UnityEngine
{
    internal static class AssetFiles
    {
        static readonly string[] s_ImageExt = { ".png", ".jpg", ".jpeg", ".tga", ".bmp", ".gif", ".psd" };

        internal static Object Load(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            bool isImage = Array.IndexOf(s_ImageExt, ext) >= 0;
            try
            {
                if (isImage)
                {
                    if (type == typeof(Sprite))
                    {
                        var tex = LoadTexture(file);
                        return tex == null ? null : Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    }
                    if (type.IsAssignableFrom(typeof(Texture2D))) return LoadTexture(file);
                    return null;
                }
                // Unlike Unity, which imports a .json file in Resources as a TextAsset and stores
                // a .asset file in its own YAML format, this stub reads both extensions as JSON
                // into a new ScriptableObject of the requested type.
                if (typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject) && (ext == ".json" || ext == ".asset"))
                {
                    var so = ScriptableObject.CreateInstance(type);
                    JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                    return so;
                }
                if (type.IsAssignableFrom(typeof(TextAsset)))
                    return new TextAsset(File.ReadAllBytes(file));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        static Texture2D LoadTexture(string file)
        {
            var tex = new Texture2D(2, 2);
            return tex.LoadImage(File.ReadAllBytes(file)) ? tex : null;
        }
    }
}
