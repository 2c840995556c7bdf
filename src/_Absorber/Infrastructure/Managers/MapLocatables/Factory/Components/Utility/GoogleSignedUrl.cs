using System;
using System.Security.Cryptography;
using System.Text;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components.Utility {
    /// <summary>
    /// Signs a URL with HMAC-SHA1 over its path and query, using a URL-safe base64 key.
    /// </summary>
    public static class GoogleSignedUrl {

        public static string Sign(string url, string secret) {
            var encoding = new ASCIIEncoding();

            // converting key to bytes will throw an exception, need to replace '-' and '_' characters first.
            var usablePrivateKey = secret.Replace("-", "+").Replace("_", "/");
            var privateKeyBytes = Convert.FromBase64String(usablePrivateKey);

            var uri = new Uri(url);
            // The signed bytes must equal the path and query exactly as sent; the host and scheme
            // are excluded.
            var encodedPathAndQueryBytes = encoding.GetBytes(uri.LocalPath + uri.Query);

            // compute the hash
            var algorithm = new HMACSHA1(privateKeyBytes);
            var hash = algorithm.ComputeHash(encodedPathAndQueryBytes);

            // convert the bytes to string and make url-safe by replacing '+' and '/' characters
            var signature = Convert.ToBase64String(hash).Replace("+", "-").Replace("/", "_");

            // Add the signature to the existing URI.
            return uri.Scheme + "://" + uri.Host + uri.LocalPath + uri.Query + "&signature=" + signature;
        }
    }
}
