// Stand-in for Microsoft.MixedReality.QR.QRCodeRemovedEventArgs: the code of a watcher's Removed event.
using System;

namespace Microsoft.MixedReality.QR
{
    public class QRCodeRemovedEventArgs : EventArgs
    {
        public QRCodeRemovedEventArgs(QRCode code) => Code = code;

        public QRCode Code { get; }
    }
}
