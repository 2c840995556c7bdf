// Stand-in for Microsoft.MixedReality.QR.QRCodeWatcher: there is no QR camera here, so watching is not supported and access is denied
// by the system; a started watcher reports only the codes the host passes to Report*.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.MixedReality.QR
{
    public class QRCodeWatcher
    {
        private readonly Dictionary<Guid, QRCode> codes = new Dictionary<Guid, QRCode>();
        private bool running;

        public event EventHandler<QRCodeAddedEventArgs> Added;

        public event EventHandler<QRCodeUpdatedEventArgs> Updated;

        public event EventHandler<QRCodeRemovedEventArgs> Removed;

        public event EventHandler<object> EnumerationCompleted;

        public static bool IsSupported() => false;

        public static Task<QRCodeWatcherAccessStatus> RequestAccessAsync() => Task.FromResult(QRCodeWatcherAccessStatus.DeniedBySystem);

        public void Start()
        {
            if (running)
            {
                return;
            }

            running = true;
            EnumerationCompleted?.Invoke(this, null);
        }

        public void Stop()
        {
            running = false;
        }

        public IList<QRCode> GetList() => new List<QRCode>(codes.Values);

        /// <summary>A code seen by whatever plays the camera (host or test); raises Added or Updated while running.</summary>
        public void ReportCode(QRCode code)
        {
            if (!running || code == null)
            {
                return;
            }

            bool known = codes.ContainsKey(code.Id);
            codes[code.Id] = code;
            if (known) Updated?.Invoke(this, new QRCodeUpdatedEventArgs(code));
            else Added?.Invoke(this, new QRCodeAddedEventArgs(code));
        }

        public void ReportRemoved(Guid id)
        {
            if (running && codes.Remove(id, out QRCode code))
            {
                Removed?.Invoke(this, new QRCodeRemovedEventArgs(code));
            }
        }
    }
}
