/*
 * Bundles the meshes, materials, textures, renderers, objects and transforms of a scene into one
 * serializable container, behind a version and a header. ToBytes writes the version and header
 * uncompressed, then the six asset arrays. It zip-compresses those arrays as one block when the
 * header's compression version is from 1 to 9, and that number doubles as the compression level.
 * FromBytes reads the same layout and reads the header first, because only the header tells
 * whether the rest must be decompressed.
 */
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CalriNia.Peldevik
{
    public class PeldevikFile : IPeldevikSerializable, ISynchronizable
    {
        public int Version { get; set; }

        public PeldevikHeader Header { get; set; }
        public List<PeldevikMesh> MeshList { get; set; }
        public List<PeldevikMaterial> MaterialList { get; set; }
        public List<PeldevikTexture> TextureList { get; set; }
        public List<PeldevikRenderer> RendererList { get; set; }
        public List<PeldevikObject> ObjectList { get; set; }
        public List<PeldevikTransform> TransformList { get; set; }



        /// <summary>
        /// Leaves Header and all lists null, so ToBytes would throw until FromBytes or the caller
        /// fills them.
        /// </summary>
        public PeldevikFile() { }
        /// <summary>
        /// Starts with a header built from the same version set, plus empty lists; empty lists
        /// still write empty arrays.
        /// </summary>
        public PeldevikFile(PeldevikVersion version)
        {
            Version = version.PeldevikFileVersion;

            var currentVersion = Version;

            this.Header = new PeldevikHeader(version);
            this.MeshList = new List<PeldevikMesh>();
            this.MaterialList = new List<PeldevikMaterial>();
            this.TextureList = new List<PeldevikTexture>();
            this.RendererList = new List<PeldevikRenderer>();
            this.ObjectList = new List<PeldevikObject>();
            this.TransformList = new List<PeldevikTransform>();
        }

        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            var versionBuffer = serializationProvider.ToBytes(Version);
            var currentVersion = Version;

            var headerBuffer = serializationProvider.ToBytes(Header);

            var meshBuffer = serializationProvider.ToBytes(MeshList.ToArray());
            var materialBuffer = serializationProvider.ToBytes(MaterialList.ToArray());
            var textureBuffer = serializationProvider.ToBytes(TextureList.ToArray());
            var rendererBuffer = serializationProvider.ToBytes(RendererList.ToArray());
            var objectBuffer = serializationProvider.ToBytes(ObjectList.ToArray());
            var transformBuffer = serializationProvider.ToBytes(TransformList.ToArray());

            ByteBuffer byteBuffer;

            // For example, a compression version of 3 compresses the data block at level 3, while
            // 0 or 10 writes the arrays unchanged.
            if (Header.CompressionInfo.Version > 0 && Header.CompressionInfo.Version <= 9)
            {
                var compressedDataBuffer = PeldevikCompressionModule.Compress(
                    new ByteBuffer(
                        meshBuffer,
                        materialBuffer,
                        textureBuffer,
                        rendererBuffer,
                        objectBuffer,
                        transformBuffer).Array,
                    Header.CompressionInfo.Version);

                // Only the data block is compressed; the version and header stay readable so
                // FromBytes can learn the compression setting before touching the rest.
                byteBuffer = new ByteBuffer(
                    versionBuffer,
                    headerBuffer,
                    compressedDataBuffer);
            }
            else
            {
                byteBuffer = new ByteBuffer(
                    versionBuffer,
                    headerBuffer,
                    meshBuffer,
                    materialBuffer,
                    textureBuffer,
                    rendererBuffer,
                    objectBuffer,
                    transformBuffer);
            }

            return byteBuffer.Array;
        }

        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            Version = serializationProvider.ReadInt(ref bytes);
            var currentVersion = Version;

            // The header carries CompressionInfo, which must be known before the remaining bytes
            // can be read.
            Header = serializationProvider.ReadSynchronizable<PeldevikHeader>(ref bytes);

            if (Header.CompressionInfo.Version > 0 && Header.CompressionInfo.Version <= 9)
            {
                //The rest of the segment is the compressed part; Decompress copies it out itself.
                //Overwrite bytes with the decompressed ones.
                bytes = PeldevikCompressionModule.Decompress(bytes);
            }

            // These reads follow the order in which ToBytes wrote the arrays; changing either side
            // without the other shifts every later field.
            MeshList = serializationProvider.ReadSynchronizableArray<PeldevikMesh>(ref bytes).ToList();
            MaterialList = serializationProvider.ReadSynchronizableArray<PeldevikMaterial>(ref bytes).ToList();
            TextureList = serializationProvider.ReadSynchronizableArray<PeldevikTexture>(ref bytes).ToList();
            RendererList = serializationProvider.ReadSynchronizableArray<PeldevikRenderer>(ref bytes).ToList();
            ObjectList = serializationProvider.ReadSynchronizableArray<PeldevikObject>(ref bytes).ToList();
            TransformList = serializationProvider.ReadSynchronizableArray<PeldevikTransform>(ref bytes).ToList();
        }
    }
}
