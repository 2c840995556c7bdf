/*
 * Adds a settable integer Version to the ISynchronizable contract.
 */
using CalriNia.VeldeLin.Definitions.Serialization;

namespace CalriNia.Peldevik
{
    public interface IPeldevikSerializable : ISynchronizable
    {
        int Version { get; set; }
    }
}
