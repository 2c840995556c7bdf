// Stand-in for the Isar remote-rendering SDK's CalriNia.Isar.Native.CameraMetadataPlaneBackingFormatEnum (streaming SDK): pixel format of a client camera frame; the project names the type only.
namespace CalriNia.Isar.Native
{
    public enum CameraMetadataPlaneBackingFormatEnum
    {
    }
}
