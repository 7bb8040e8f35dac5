/*
 * Encrypt and Decrypt must get the same key and salt, since both hash them into the AES key the
 * same way; Decrypt expects at least the 16 IV bytes at the front.
 */
using System;
using System.Security.Cryptography;

namespace TorroVel
{
	// AES (CBC) with a key derived from key and salt; the random IV leads the encrypted bytes.
	public static class Encryption
	{
		public static byte[] StringToByteArray(string hex)
		{
			return Convert.FromHexString(hex);
		}

		public static byte[] Encrypt(byte[] data, byte[] key, byte[] salt)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = DeriveKey(key, salt);
				byte[] iv = RandomNumberGenerator.GetBytes(16);
				// With the default PKCS7 padding, 5 data bytes encrypt to 16, so the result is 16
				// + 16 = 32 bytes.
				byte[] encrypted = aes.EncryptCbc(data, iv);
				byte[] result = new byte[iv.Length + encrypted.Length];
				iv.CopyTo(result, 0);
				encrypted.CopyTo(result, iv.Length);
				return result;
			}
		}

		public static byte[] Decrypt(byte[] data, byte[] key, byte[] salt)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = DeriveKey(key, salt);
				return aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16));
			}
		}

		private static byte[] DeriveKey(byte[] key, byte[] salt)
		{
			byte[] material = new byte[key.Length + salt.Length];
			key.CopyTo(material, 0);
			salt.CopyTo(material, key.Length);
			// SHA-256 gives 32 bytes, so any key and salt lengths yield a 256-bit AES key.
			return SHA256.HashData(material);
		}
	}
}
