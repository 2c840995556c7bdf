/*
 * Tracks broadcasts received from other hosts and decides whether each sender's app version is
 * compatible. IsSenderValid counts every message, remembers each new sender address, compares
 * major and minor version parts, and records the addresses that mismatch. A debug report goes out
 * only for the first message from an address. The local version is split once in the constructor
 * and reused for every comparison.
 */
using System.Collections.Generic;
using System.Text;

namespace CalriNia.Services.MultiUser.SubServices.SessionHandler
{
    public class BroadcastStats
    {
        /// <summary>
        /// Counts every message passed to IsSenderValid, repeats from known addresses included.
        /// </summary>
        private int _broadCastCount;
        public int Count => _broadCastCount;
        private MultiUserService _service;
        private string[] _localVersionSplit;

        private string _localAppVersion => _service.AppVersion;
        private string _localMajor => _localVersionSplit[0];
        private string _localMinor => _localVersionSplit[1];

        private readonly HashSet<SerializedIpAddress> _incomingBroadcastIps = new HashSet<SerializedIpAddress>();
        private readonly HashSet<SerializedIpAddress> _mismatchingIps = new HashSet<SerializedIpAddress>();
        private readonly StringBuilder _reporter = new StringBuilder();

        public BroadcastStats(MultiUserService service)
        {
            _service = service;
            _localVersionSplit = _localAppVersion.Split('.');
        }

        public bool Contains(SerializedIpAddress senderIp)
        {
            return _incomingBroadcastIps.Contains(senderIp);
        }

        public bool IsSenderValid(SessionBroadcastInfo receivedMsg)
        {
            // The report is rebuilt for each message. On a first-seen mismatch it reads, for
            // example, "Received Broadcast from : X (Version: 2.1.0). Versions mismatching ! Local
            // version: 1.4.2".
            _reporter.Clear();
            var isNewBroadCastIp = UpdateBroadcastIp(receivedMsg);
            var isValid = IsBroadCastVersionValid(receivedMsg);
            if (!isValid)
            {
                var details = $" Versions mismatching ! Local version: {_localAppVersion}";
                _reporter.Append(details);
                if (!_mismatchingIps.Contains(receivedMsg.Address))
                {
                    _mismatchingIps.Add(receivedMsg.Address);
                }
            }

            // Only the first message from an address is logged; text collected for later messages
            // from that address is dropped.
            if (isNewBroadCastIp)
            {
                var report = _reporter.ToString();
                _service.DebugLog(report);
            }

            return isValid;
        }

        private bool UpdateBroadcastIp(SessionBroadcastInfo receivedMsg)
        {
            _broadCastCount++;
            var ip = receivedMsg.Address;
            if (!Contains(ip))
            {
                _incomingBroadcastIps.Add(ip);
                var msg = $"Received Broadcast from : {ip} (Version: {receivedMsg.ServiceVersion}).";

                _reporter.Append(msg);
                return true;
            }

            return false;
        }

        private bool IsBroadCastVersionValid(SessionBroadcastInfo receivedMsg)
        {
            string otherSpaceAppVersion = receivedMsg.ServiceVersion;

            // A null or empty version on either side counts as incompatible.
            if (string.IsNullOrEmpty(_localAppVersion) || string.IsNullOrEmpty(otherSpaceAppVersion)) { return false; }

            var otherSplit = otherSpaceAppVersion.Split('.');

            if (otherSplit.Length < 2) { return false; }

            string otherMajor = otherSplit[0];
            string otherMinor = otherSplit[1];

            // Only the first two parts are compared, as strings. "1.4.2" against "1.4.9" is valid,
            // against "1.5.0" it is invalid, and "1.04" differs from "1.4".
            return _localMajor == otherMajor && _localMinor == otherMinor;
        }
    }
}
