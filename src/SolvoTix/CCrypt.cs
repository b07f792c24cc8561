/*
 * Encrypts a string with Rijndael in CBC mode with zero padding and returns Base64 text, and
 * reverses that. The string overloads turn key and IV into ASCII bytes and forward to the
 * byte-array overloads, so a round trip needs the same key and IV on both sides. Decryption errors
 * are logged and give null.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;


namespace SolvoTix
{
	public static class CCrypt
	{
		public static string GetCrypted(string str, string pKey, string pIv)
		{
			Encoding encoding = Encoding.ASCII;
			// Each ASCII character becomes one byte, so the string lengths are the byte counts and
			// must be sizes Rijndael accepts for key and IV.
			byte[] rijnKey = encoding.GetBytes(pKey);
			byte[] rijnIV = encoding.GetBytes(pIv);
			return GetCrypted(str, rijnKey, rijnIV);
		}
		public static string GetCrypted(string str, byte[] rijnKey, byte[] rijnIV)
		{
			string encoded = null;
			RijndaelManaged rijndael = new RijndaelManaged();
			rijndael.Mode = CipherMode.CBC;
			// Zero padding fills the last block with zero bytes: "abc" is written as 3 bytes plus
			// 13 zeros, one 16-byte block, which Base64 turns into 24 characters.
			rijndael.Padding = PaddingMode.Zeros;
			using (MemoryStream ms = new MemoryStream())
			{
				using (ICryptoTransform encryptor = rijndael.CreateEncryptor(rijnKey, rijnIV))
				{
					using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
					{
						using (StreamWriter sw = new StreamWriter(cs))
						{
							sw.Write(str);
							sw.Close();
						}
						cs.Close();
					}
				}
				// The CryptoStream is closed first so its final block is flushed into ms before
				// the bytes are read.
				encoded = Convert.ToBase64String(ms.ToArray());
				ms.Close();
			}
			rijndael.Clear();
			rijndael = null;
			return encoded;
		}

		public static string GetDecrypted(string data, string pKey, string pIv)
		{
			Encoding encoding = Encoding.ASCII;
			byte[] rijnKey = encoding.GetBytes(pKey);
			byte[] rijnIV = encoding.GetBytes(pIv);
			return GetDecrypted(data, rijnKey, rijnIV);
		}

		public static string GetDecrypted(string data, byte[] rijnKey, byte[] rijnIV)
		{
			try
			{
				string plaintext = null;
				RijndaelManaged rijndael = new RijndaelManaged();
				rijndael.Mode = CipherMode.CBC;
				rijndael.Padding = PaddingMode.Zeros;
				byte[] buffer = Convert.FromBase64String(data);
				ICryptoTransform decryptor = rijndael.CreateDecryptor(rijnKey, rijnIV);
				using (MemoryStream ms = new MemoryStream(buffer))
				{
					using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
					{
						using (StreamReader sr = new StreamReader(cs))
						{
							plaintext = sr.ReadToEnd();
							sr.Close();
						}
						cs.Close();
					}
					ms.Close();
				}
				decryptor = null;
				buffer = null;
				rijndael = null;

				// Strips the zero padding; a plaintext that itself ended in '\0' characters loses
				// them too.
				return plaintext.TrimEnd('\0');
			}
			catch (System.Exception e)
			{
				CDebug.LogError("CCrypt.GetDecrypted ERROR\n" + e.Message);
				return null;
			}
		}
    }
}
