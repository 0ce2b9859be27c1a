using System;

/// <summary>
/// Text to bytes and back as raw UTF-16 code units, two bytes per char.
/// </summary>
public static class SomeUtils
{
	public static byte[] GetBytes(string str)
	{
		byte[] bytes = new byte[str.Length * sizeof(char)];
		Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
		return bytes;
	}

	public static string GetString(byte[] bytes)
	{
		char[] chars = new char[bytes.Length / sizeof(char)];
		Buffer.BlockCopy(bytes, 0, chars, 0, chars.Length * sizeof(char));
		return new string(chars);
	}
}
