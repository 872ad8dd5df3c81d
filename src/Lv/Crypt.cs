/*
 * Hashes UTF-8 text with MD5 to lowercase hex, and applies a symmetric XOR cipher whose keystream
 * is chained MD5 digests of the key. Encrypt and decrypt both run Xor, so the same key restores
 * the text, with Base64 as the outer form.
 */
using System;
using System.Text;
namespace Lv
{
	public static class Crypt
	{
		/// <summary>
		/// UTF-8 文本的 MD5，小写十六进制；bits 为 16 时取 32 位结果的中间 16 位
		/// </summary>
		public static string MD5(string text, int bits)
		{
			StringBuilder sb = new StringBuilder();
			foreach (byte b in Digest(Encoding.UTF8.GetBytes(text)))
				sb.Append(b.ToString("x2"));
			// The full digest is 32 hex characters; for 16, characters 8 to 23 are kept.
			return bits == 16 ? sb.ToString(8, 16) : sb.ToString();
		}

		/// <summary>
		/// 加密：UTF-8 字节与由密钥 MD5 生成的密钥流异或，再 Base64；返回密文的 ASCII 字节
		/// </summary>
		public static byte[] Php_Encrypt_ToBytes(string text, string key)
		{
			return Encoding.ASCII.GetBytes(Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(text), key)));
		}

		public static string Php_Decrypt(string cipherText, string key)
		{
			return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(cipherText.Trim()), key));
		}

		// 密钥流：k0 = MD5(key)，k(n+1) = MD5(kn)，依次拼接
		static byte[] Xor(byte[] data, string key)
		{
			byte[] block = Digest(Encoding.UTF8.GetBytes(key));
			byte[] result = new byte[data.Length];
			for (int i = 0; i < data.Length; i++)
			{
				// Every 16 bytes the block is rehashed: for 40 bytes, bytes 0–15 use MD5(key),
				// 16–31 its MD5, and 32–39 the next.
				if (i > 0 && i % 16 == 0)
					block = Digest(block);
				result[i] = (byte)(data[i] ^ block[i % 16]);
			}
			return result;
		}

		static byte[] Digest(byte[] data)
		{
			using (var md5 = System.Security.Cryptography.MD5.Create())
				return md5.ComputeHash(data);
		}
	}
}
