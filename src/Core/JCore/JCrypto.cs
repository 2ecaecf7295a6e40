/*
 * Computes an MD5 checksum as hex text and encodes or decodes Base64, all reading and writing text
 * as UTF-8, with null text handled as empty.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace JCore
{
	/// <summary>
	/// Checksums and encodings of texts (UTF-8).
	/// </summary>
	public static class JCrypto
	{
		/// <summary>
		/// MD5 of the text, in lower-case hexadecimal.
		/// </summary>
		public static string CalculateMD5(string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
			byte[] hash;
			using (MD5 md5 = MD5.Create())
			{
				hash = md5.ComputeHash(bytes);
			}

			StringBuilder result = new StringBuilder(hash.Length * 2);
			for (int i = 0; i < hash.Length; i++)
			{
				// "x2" writes each byte as two lower-case hex digits, so the 16 bytes of MD5 give
				// 32 characters.
				result.Append(hash[i].ToString("x2"));
			}
			return result.ToString();
		}

		public static string Base64(string text)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
		}

		public static string Base64Decode(string base64)
		{
			if (string.IsNullOrEmpty(base64))
			{
				return string.Empty;
			}
			// Input that is not valid Base64 makes FromBase64String throw a FormatException.
			return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
		}
	}
}
