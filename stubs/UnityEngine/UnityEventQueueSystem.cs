// Stand-in for Unity's UnityEngine.UnityEventQueueSystem (engine module): event ids for payload strings, no event queue.
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class UnityEventQueueSystem
    {
        /// <summary>
        /// The same payload always gives the same id (a hex digest of the payload).
        /// </summary>
        public static string GenerateEventIdForPayload(string eventPayloadName)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(eventPayloadName ?? string.Empty));
            var builder = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                builder.Append(b.ToString("x2"));
            }

            return builder.ToString();
        }
    }
}
