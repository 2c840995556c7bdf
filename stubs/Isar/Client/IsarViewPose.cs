// Stand-in for the Isar remote-rendering SDK's CalriNia.Isar.IsarViewPose (streaming SDK): reports each view pose the client sends; with no client none arrive.
using CalriNia.Isar.Native.Input;

namespace CalriNia.Isar
{
    public class IsarViewPose
    {
        public delegate void ViewPoseReceivedHandler(in IsarXrPose viewPose);

        public event ViewPoseReceivedHandler ViewPoseReceived;
    }
}
