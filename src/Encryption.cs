using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Opens the "enc_body" of a server reply: Base64 of a 16-byte IV followed by the AES-256-CBC
/// (PKCS7) cipher text of the UTF-8 JSON, keyed with the SHA-256 of the shared encryption key.
/// </summary>
public static class Encryption
{
	public static string Decrypt(string body, string key)
	{
		byte[] data = Convert.FromBase64String(body);
		using (Aes aes = Aes.Create())
		{
			aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
			byte[] iv = new byte[16];
			Array.Copy(data, iv, 16);
			byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(data, 16, data.Length - 16), iv);
			return Encoding.UTF8.GetString(plain);
		}
	}
}
