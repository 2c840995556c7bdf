/*
 * Describes one exported GameObject: its name, layer, tag, own active flag, the id of its
 * transform record and the ids of components attached to it. One constructor takes these from a
 * live GameObject and a PeldevikTransform, and the parameterless one serves FromBytes. ToBytes and
 * FromBytes share the same seven-field order, so a change to one must be matched in the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser;
using UnityEngine;

namespace CalriNia.Peldevik
{
    public class PeldevikObject : IPeldevikSerializable
    {
        public int Version { get; set; }
        public string Name { get; set; }
        public int Layer { get; set; }
        public string Tag { get; set; }
        public bool ActiveState { get; set; }
        public int TransformId { get; set; }
        public List<int> ComponentIds { get; set; } = new List<int>();
        
        public PeldevikObject()
        {
            
        }

        public PeldevikObject(GameObject gameObject, PeldevikTransform peldevikTransform, PeldevikVersion version, IReadOnlyCollection<int> componentIds = null)
        {
            Version = version.PeldevikObjectVersion;
            Name = gameObject.name;
            Layer = gameObject.layer;
            Tag = gameObject.tag;
            // activeSelf is the object's own flag, so an object under an inactive parent still
            // records true.
            ActiveState = gameObject.activeSelf;
            
            TransformId = peldevikTransform.TransformId;
            // The ids are copied into this object's list, so a caller may clear or reuse its
            // collection afterwards. A null argument gives an empty list.
            if (componentIds != null)
            {
                ComponentIds.AddRange(componentIds);
            }
            else
            {
                ComponentIds = new List<int>();
            }
        }
        
        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            byte[] intVersion = serializationProvider.ToBytes(Version);
            byte[] name = serializationProvider.ToBytes(Name);
            byte[] layer = serializationProvider.ToBytes(Layer);
            byte[] tag = serializationProvider.ToBytes(Tag);
            byte[] activeState = serializationProvider.ToBytes(ActiveState);
            byte[] transformId = serializationProvider.ToBytes(TransformId);
            byte[] components = serializationProvider.ToBytes(ComponentIds);
            
            return new ByteBuffer(intVersion, name, layer, tag, activeState, transformId, components).Array;
        }

        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            Version = serializationProvider.ReadInt(ref bytes);
            Name = serializationProvider.ReadString(ref bytes);
            Layer = serializationProvider.ReadInt(ref bytes);
            Tag = serializationProvider.ReadString(ref bytes);
            ActiveState = serializationProvider.ReadBool(ref bytes);
            TransformId = serializationProvider.ReadInt(ref bytes);
            // The list is written whole, read back as an int array, then turned into a List.
            ComponentIds = serializationProvider.ReadIntArray(ref bytes).ToList();
        }
    }
}
