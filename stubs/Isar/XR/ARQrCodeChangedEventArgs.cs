// Stand-in for the Isar SDK's CalriNia.Isar.ARFoundation.ARQrCodeChangedEventArgs (streaming SDK, AR Foundation layer): QR codes added, updated and removed in one frame.
using System.Collections.Generic;

namespace CalriNia.Isar.ARFoundation
{
    public struct ARQrCodeChangedEventArgs
    {
        public ARQrCodeChangedEventArgs(List<ARQrCode> added, List<ARQrCode> updated, List<ARQrCode> removed)
        {
            this.added = added;
            this.updated = updated;
            this.removed = removed;
        }

        public List<ARQrCode> added { get; }
        public List<ARQrCode> updated { get; }
        public List<ARQrCode> removed { get; }
    }
}
