// Stand-in for the Isar SDK's CalriNia.Isar.ARSubsystems.XRQrCodeTrackingSubsystemDescriptor (streaming SDK, AR subsystems): describes the QR tracking subsystem.
namespace CalriNia.Isar.ARSubsystems
{
    public class XRQrCodeTrackingSubsystemDescriptor
    {
        public string id { get; set; } = "ISAR-QrCodeTracking";
    }
}
