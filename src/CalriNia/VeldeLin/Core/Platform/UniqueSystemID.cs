using System.Security.Cryptography;
using System.Text;

namespace CalriNia.VeldeLin.Core.Platform
{
	public class UniqueSystemID : ICalriNiaUniqueSystemID
	{
		private string _hardwareID;
		public string HardwareID { get => _hardwareID; }

		private string _signature;
		public string Signature { get => _signature; }

		private string _certificate;
		public string Certificate { get => _certificate; }

		/// <summary>
		/// A constant salt appended to string input before hashing
		/// </summary>
		private const string HASH_SALT = ".TheOwlsAreNotWhatTheySeem";

		/// <summary>
		/// This constructor generates a unique system id
		/// from the provided string parameters
		/// </summary>
		/// <param name="hardwareID"> hardware ID</param>
		/// <param name="signature"> system signature </param>
		/// <param name="certificate"> device certificate </param>
		public UniqueSystemID(string hardwareID, string signature, string certificate)
		{
			// Each value is kept only as its salted hash. A null string hashes the same as an
			// empty one, because concatenation treats null as empty.
			_hardwareID = ComputeSha256Hash(hardwareID);
			_signature = ComputeSha256Hash(signature);
			_certificate = ComputeSha256Hash(certificate);
		}

		/// <summary>
		/// This constructor generates a unique system id
		/// from the provided byte array parameters
		/// </summary>
		/// <param name="hardwareID"> hardware ID</param>
		/// <param name="signature"> system signature </param>
		/// <param name="certificate"> device certificate </param>
		public UniqueSystemID(byte[] hardwareID, byte[] signature, byte[] certificate)
		{
			// Byte input is hashed without the salt. The same text given as UTF-8 bytes therefore
			// yields a different ID than the string constructor. A null array makes ComputeHash
			// throw.
			_hardwareID = ComputeSha256Hash(hardwareID);
			_signature = ComputeSha256Hash(signature);
			_certificate = ComputeSha256Hash(certificate);
		}

		private string ComputeSha256Hash(byte[] rawData)
		{
			// Create a SHA256
			using (SHA256 sha256Hash = SHA256.Create())
			{
				// ComputeHash - returns byte array
				byte[] bytes = sha256Hash.ComputeHash(rawData);

				// Convert byte array to a string
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < bytes.Length; i++)
				{
					// "x2" writes two lowercase hex digits per byte, so the 32-byte SHA-256 digest
					// becomes a 64-character string.
					sb.Append(bytes[i].ToString("x2"));
				}
				//return the constructed hashed string
				return sb.ToString();
			}
		}

		private string ComputeSha256Hash(string rawData)
		{
			return ComputeSha256Hash(Encoding.UTF8.GetBytes(rawData + HASH_SALT));
		}
	}
}
