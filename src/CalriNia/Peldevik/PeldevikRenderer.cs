/*
 * Stores a renderer component for export: its component id, the id of its transform, its enabled
 * flag, the asset id of the mesh it draws and its material asset ids in slot order. The
 * constructor takes the flag from a live Renderer and every id from the caller, and the
 * parameterless constructor serves FromBytes. The six fields are written and read in the same
 * order.
 */
using System;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser;
using UnityEngine;

namespace CalriNia.Peldevik
{
    public class PeldevikRenderer : PeldevikComponent
    {
        public override int Version { get; set; }
        public override int ComponentId { get; set; }
        public override int TransformId { get; set; }
        public override bool ActiveState { get; set; }
        public int MeshComponentId { get; set; }
        public int[] SharedMaterialIds { get; set; }

        public PeldevikRenderer()
        {
            
        }

        public PeldevikRenderer(Renderer renderer, PeldevikVersion version, int componentId, int transformId, int meshComponentId, int[] sharedMaterialIds)
        {
            Version = version.PeldevikRendererVersion;
            ComponentId = componentId;
            TransformId = transformId;
            // enabled is the component's own flag, separate from whether its GameObject is active.
            ActiveState = renderer.enabled;
            MeshComponentId = meshComponentId;
            // The array reference is stored as given, so the caller should not change that array
            // afterwards.
            SharedMaterialIds = sharedMaterialIds;
        }

        public override byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            byte[] peldevikVersion = serializationProvider.ToBytes(Version);
            byte[] compId = serializationProvider.ToBytes(ComponentId);
            byte[] transId = serializationProvider.ToBytes(TransformId);
            byte[] activeState = serializationProvider.ToBytes(ActiveState);
            byte[] meshCompId = serializationProvider.ToBytes(MeshComponentId);
            byte[] sharedMatIds = serializationProvider.ToBytes(SharedMaterialIds);
            
            return new ByteBuffer(peldevikVersion, compId, transId, activeState, meshCompId, sharedMatIds).Array;
        }

        public override void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            Version = serializationProvider.ReadInt(ref bytes);
            ComponentId = serializationProvider.ReadInt(ref bytes);
            TransformId = serializationProvider.ReadInt(ref bytes);
            ActiveState = serializationProvider.ReadBool(ref bytes);
            MeshComponentId = serializationProvider.ReadInt(ref bytes);
            SharedMaterialIds = serializationProvider.ReadIntArray(ref bytes);
        }
    }
}
