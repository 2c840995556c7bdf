// Stand-in for Unity USD's Unity.Formats.USD.MaterialImporter (USD importer package): the texture-resolve hook the importer would call while reading materials.
using Cysharp.Threading.Tasks;
using pxr;
using UnityEngine;

namespace Unity.Formats.USD
{
    public static class MaterialImporter
    {
        /// <summary>Asked for a texture while materials are imported (the project's asynchronous form of the hook).</summary>
        public delegate UniTask<Texture2D> ResolveTextureHandler(SdfAssetPath textureAssetPath, bool isNormalMap, SceneImportOptions importOptions);

        public static event ResolveTextureHandler OnResolveTexture;
    }
}
