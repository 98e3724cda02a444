using System.Security.Cryptography;
using System.Text;

public static class HashUtility
{
	/// <summary>
	/// Lower-case hex MD5 of the text's UTF-8 bytes.
	/// </summary>
	public static string MD5(string text)
	{
		byte[] hash = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(text));
		StringBuilder hex = new StringBuilder();
		foreach (byte b in hash)
			hex.Append(b.ToString("x2"));
		return hex.ToString();
	}
}
