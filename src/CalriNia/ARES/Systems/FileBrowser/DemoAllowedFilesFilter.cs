/*
 * Decides whether a file may be opened by hashing its bytes with MD5 and looking the digest up in
 * a fixed set of allowed hashes. The hashing runs in a thread-pool task so that reading the file
 * does not hold up the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace CalriNia.ARES.Systems.FileBrowser
{
    public class DemoAllowedFilesFilter
    {
        private readonly List<string> _allowedFileMD5Hashes = new()
        {
            "e0f72fd8a0fbfbc4e005d628a7c06adc",
            "a97e58283c68c560fcb0459255a895e9",
            "33b7adda0c1a399895d82293a933ad74",
            "a572307ca65c2d843375b67714c0df64",
            "0b7503747f91fe0eb6fc3fa835899b7c",
            "9067953944f2590c1e20852ff14e39f1",
            "945ce01ab7234207ced5ed4276a0312e",
            "db049d6ee9545f3cd95a96c33e7e794b",
            "2078d6f75dff6224fcfb5eb74de987c9",
            "e9e3ee0996f74ed11100d75d2135347d"
        };
        
        
        public async Task<bool> CheckIfAllowedAsync(string fileName)
        {
            var hash = await ComputeMD5HashAsync(fileName);
            // The lookup is exact and case-sensitive, so it only matches the lowercase,
            // separator-free form that ComputeMD5HashAsync returns.
            return _allowedFileMD5Hashes.Contains(hash);
        }
        
        public static async Task<string> ComputeMD5HashAsync(string filePath)
        {
            return await Task.Run(() =>
            {
                // A missing or unreadable file throws here, which faults the task and reaches the
                // awaiting caller instead of producing false.
                using var stream = File.OpenRead(filePath);
                using var md5 = MD5.Create();
                // BitConverter gives dash-separated uppercase pairs such as "0A-1B". Stripping the
                // dashes and lowercasing turns that into "0a1b", which is the 32-character form
                // the list holds.
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
            }).ConfigureAwait(false);
        }
    }
}
