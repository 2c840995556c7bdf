// Stand-in for Microsoft.MixedReality.QR.QRCodeUpdatedEventArgs: the code of a watcher's Updated event.
using System;

namespace Microsoft.MixedReality.QR
{
    public class QRCodeUpdatedEventArgs : EventArgs
    {
        public QRCodeUpdatedEventArgs(QRCode code) => Code = code;

        public QRCode Code { get; }
    }
}
