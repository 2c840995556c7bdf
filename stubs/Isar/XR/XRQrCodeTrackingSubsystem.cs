// Stand-in for the Isar SDK's CalriNia.Isar.ARSubsystems.XRQrCodeTrackingSubsystem (streaming SDK, AR subsystems): QR codes reported by the client device; no client, so none.
namespace CalriNia.Isar.ARSubsystems
{
    public class XRQrCodeTrackingSubsystem
    {
        public abstract class Provider
        {
            public virtual void Start()
            {
            }

            public virtual void Stop()
            {
            }
        }

        public bool running { get; private set; }

        public void Start() => running = true;

        public void Stop() => running = false;
    }
}
