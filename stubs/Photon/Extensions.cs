// Stand-in for Photon.Realtime.Extensions (Photon Realtime): Photon's static helper class; the project only names it in a using alias.
namespace Photon.Realtime
{
    public static class Extensions
    {
    }
}
