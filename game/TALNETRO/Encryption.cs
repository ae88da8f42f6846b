using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TALNETRO
{
	/// <summary>
	/// AES with a key derived from the two strings the caller passes. The output is Base64 of a random
	/// IV followed by the cipher text, so the same value encrypts differently each time. A value that
	/// was never set, or that these keys cannot read, decrypts to an empty string (0 for numbers).
	/// </summary>
	public static class Encryption
	{
		private const int KEY_ITERATIONS = 1000;
		private const int IV_SIZE = 16;

		private static Dictionary<string, byte[]> _keys = new Dictionary<string, byte[]>();

		public static string Encrypt(string password, string salt, string value)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = GetKey(password, salt);
				aes.GenerateIV();
				using (MemoryStream output = new MemoryStream())
				{
					output.Write(aes.IV, 0, aes.IV.Length);
					using (CryptoStream crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
					{
						byte[] data = Encoding.UTF8.GetBytes(value ?? string.Empty);
						crypto.Write(data, 0, data.Length);
					}
					return Convert.ToBase64String(output.ToArray());
				}
			}
		}

		public static string Encrypt(string password, string salt, int value)
		{
			return Encrypt(password, salt, value.ToString());
		}

		public static string Encrypt(string password, string salt, long value)
		{
			return Encrypt(password, salt, value.ToString());
		}

		public static string Decrypt(string password, string salt, string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return string.Empty;
			}

			try
			{
				byte[] data = Convert.FromBase64String(value);
				if (data.Length <= IV_SIZE)
				{
					return string.Empty;
				}

				using (Aes aes = Aes.Create())
				{
					aes.Key = GetKey(password, salt);
					byte[] iv = new byte[IV_SIZE];
					Array.Copy(data, iv, IV_SIZE);
					aes.IV = iv;
					using (ICryptoTransform decryptor = aes.CreateDecryptor())
					{
						byte[] plain = decryptor.TransformFinalBlock(data, IV_SIZE, data.Length - IV_SIZE);
						return Encoding.UTF8.GetString(plain);
					}
				}
			}
			catch (FormatException)
			{
				return string.Empty;
			}
			catch (CryptographicException)
			{
				return string.Empty;
			}
		}

		public static int DecryptInt(string password, string salt, string value)
		{
			int result;
			int.TryParse(Decrypt(password, salt, value), out result);
			return result;
		}

		public static long DecryptLong(string password, string salt, string value)
		{
			long result;
			long.TryParse(Decrypt(password, salt, value), out result);
			return result;
		}

		/// <summary>
		/// PBKDF2 over the password with the salt string's SHA-256 as salt; derived once per pair.
		/// </summary>
		private static byte[] GetKey(string password, string salt)
		{
			string id = password + "\n" + salt;
			byte[] key;
			if (!_keys.TryGetValue(id, out key))
			{
				byte[] saltBytes = SHA256.HashData(Encoding.UTF8.GetBytes(salt ?? string.Empty));
				key = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password ?? string.Empty), saltBytes, KEY_ITERATIONS, HashAlgorithmName.SHA256, 32);
				_keys[id] = key;
			}
			return key;
		}
	}
}
