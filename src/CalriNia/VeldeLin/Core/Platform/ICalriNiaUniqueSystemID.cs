/*
 * Exposes a read-only hardware identifier string for the running system.
 */
namespace CalriNia.VeldeLin.Core.Platform
{
    public interface ICalriNiaUniqueSystemID
    {
        public string HardwareID { get; }
    }
}
