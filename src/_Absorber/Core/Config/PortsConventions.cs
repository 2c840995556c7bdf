/*
 * Groups fixed port numbers as compile-time constants; since const values are copied into calling
 * code when it compiles, changing one means rebuilding every caller.
 */
namespace _Absorber.Core.Config
{
    public static class PortsConventions
    {
        public const int AbsClientServer = 9899;
        public const int AbsLauncherServer = 9890;
        public const int NetCode = 7777;
        public const int IMessageListen = 12345;
        public const int IMessageRequest = 81;
    }
}
