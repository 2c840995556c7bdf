// Stand-in for Microsoft.MixedReality.QR.QRCodeAddedEventArgs, QRCodeUpdatedEventArgs and QRCodeRemovedEventArgs: the code of a watcher event.
using System;

namespace Microsoft.MixedReality.QR
{
    public class QRCodeAddedEventArgs : EventArgs
    {
        public QRCodeAddedEventArgs(QRCode code) => Code = code;

        public QRCode Code { get; }
    }

    public class QRCodeUpdatedEventArgs : EventArgs
    {
        public QRCodeUpdatedEventArgs(QRCode code) => Code = code;

        public QRCode Code { get; }
    }

    public class QRCodeRemovedEventArgs : EventArgs
    {
        public QRCodeRemovedEventArgs(QRCode code) => Code = code;

        public QRCode Code { get; }
    }
}
