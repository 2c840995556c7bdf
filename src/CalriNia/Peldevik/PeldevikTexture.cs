/*
 * Stores a Unity texture as PNG data plus its id, size and original format, and rebuilds a
 * Texture2D from it. The constructor first makes a readable copy on the GPU when the input is not
 * CPU-readable, converts DXT5 textures through ConvertNormalMap, then PNG-encodes the pixels.
 * ToBytes and FromBytes write and read the fields in one fixed order. CreateTextureAsset decodes
 * the PNG back into an RGBA32 texture.
 */
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser;
using System;
using UnityEngine;

namespace CalriNia.Peldevik
{
    public class PeldevikTexture : PeldevikAsset
    {
        public override int Version { get; set; }

        public override int AssetId { get; set; }
        public override string Name { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public TextureFormat TextureFormat;
        public byte[] EncodedTextureData { get; set; }

        public PeldevikTexture() { }

        public PeldevikTexture(Texture2D inputTexture, int assetId, PeldevikVersion version) 
        {
            Version = version.PeldevikTextureVersion;

            // EncodeToPNG and GetPixels need CPU-readable pixels, so an unreadable texture is
            // swapped for a copy here.
            if(!inputTexture.isReadable)
            {
                inputTexture = DuplicateTexture(inputTexture);
            }

            var currentVersion = Version;

            AssetId = assetId;

            // This is read after the swap, so an unreadable input records the copy's format
            // (RGBA32 for the default Texture2D constructor) rather than the source's, and such a
            // texture never takes the DXT5 branch.
            TextureFormat = inputTexture.format;

            Width = inputTexture.width;
            Height = inputTexture.height;

            if (TextureFormat == TextureFormat.DXT5)
            {
                var normalTexturePNGA = ConvertNormalMap(ref inputTexture);
                EncodedTextureData = normalTexturePNGA.EncodeToPNG();
            }
            else
            {
                EncodedTextureData = inputTexture.EncodeToPNG();
            }



        }

        public Texture2D CreateTextureAsset()
        {
            var currentVersion = Version;

            // Width, Height and the saved format only shape the starting texture; LoadImage
            // resizes it to the PNG's dimensions, and the result is always RGBA32 with mipmaps and
            // sRGB sampling.
            var restoredTexture = new Texture2D(Width, Height, TextureFormat.RGBA32, true, false);
            restoredTexture.name = Name;
            restoredTexture.LoadImage(EncodedTextureData);
            // Uploads the decoded pixels to the GPU and regenerates the mip levels.
            restoredTexture.Apply();

            return restoredTexture;
        }
        private Texture2D DuplicateTexture(Texture2D source)
        {
            Debug.LogWarning("Texture is not readable, will be cloned.");

            // Blit draws the source into a temporary render texture, which ReadPixels can then
            // copy back to the CPU.
            RenderTexture renderTex = RenderTexture.GetTemporary(
                        source.width,
                        source.height,
                        0,
                        RenderTextureFormat.Default,
                        RenderTextureReadWrite.Linear);

            Graphics.Blit(source, renderTex);
            // ReadPixels reads from the active render texture, so it is switched here and the
            // previous one is restored afterwards, leaving other rendering unaffected; the
            // temporary texture then goes back to Unity's pool.
            RenderTexture previous = RenderTexture.active;
            RenderTexture.active = renderTex;
            Texture2D readableText = new Texture2D(source.width, source.height);
            readableText.ReadPixels(new Rect(0, 0, renderTex.width, renderTex.height), 0, 0);
            readableText.Apply();
            RenderTexture.active = previous;
            RenderTexture.ReleaseTemporary(renderTex);
            return readableText;
        }

        public override byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            var versionBuffer = serializationProvider.ToBytes(Version);
            var currentVersion = Version;

            var idBuffer = serializationProvider.ToBytes(AssetId);
            var textureFormatBuffer = serializationProvider.ToBytes(TextureFormat);
            var widthBuffer = serializationProvider.ToBytes(Width);
            var heightBuffer = serializationProvider.ToBytes(Height);
            var encodedTextureBuffer = serializationProvider.ToBytes(EncodedTextureData);

            var byteBuffer = new ByteBuffer(
                versionBuffer,
                idBuffer, 
                textureFormatBuffer, 
                widthBuffer, 
                heightBuffer, 
                encodedTextureBuffer);

            return byteBuffer.Array;
        }

        public override void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            Version = serializationProvider.ReadInt(ref bytes);
            var currentVersion = Version;

            AssetId = serializationProvider.ReadInt(ref bytes);
            TextureFormat = serializationProvider.ReadEnum<TextureFormat>(ref bytes);
            Width = serializationProvider.ReadInt(ref bytes);
            Height = serializationProvider.ReadInt(ref bytes);
            EncodedTextureData = serializationProvider.ReadByteArray(ref bytes);
        }

        /// <summary>
        /// Copies each pixel's alpha into red and forces blue and alpha to 1 while keeping green;
        /// for example, (0.1, 0.6, 0.3, 0.8) becomes (0.8, 0.6, 1, 1).
        /// </summary>
        public static Texture2D ConvertNormalMap(ref Texture2D original)
        {
            //  Texture needs to be RGBA32 when Encoded
            Texture2D finalTex = new Texture2D(original.width, original.height, TextureFormat.RGBA32, true);

            // GetPixels needs original to be readable; the ref argument is never reassigned, so
            // the caller's texture stays the same object.
            Color[] normalCols = original.GetPixels();
            for (int n = 0; n < normalCols.Length; n++)
            {
                normalCols[n].r = normalCols[n].a; //  Red from Alpha
                normalCols[n].b = 1f;
                normalCols[n].a = 1f;           //  Final pixel Alpha is 1
            }
            finalTex.SetPixels(normalCols);
            finalTex.Apply();

            return finalTex;
        }
    }
}
