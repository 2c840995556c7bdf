// Stand-in for Microsoft.MixedReality.QR.QRCodeAddedEventArgs: the code of a watcher's Added event.
using System;

namespace Microsoft.MixedReality.QR
{
    public class QRCodeAddedEventArgs : EventArgs
    {
        public QRCodeAddedEventArgs(QRCode code) => Code = code;

        public QRCode Code { get; }
    }
}
