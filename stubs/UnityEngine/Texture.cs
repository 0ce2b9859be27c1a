// Stand-in for the Unity engine: textures and sprites, holding their size and pixels (PNG encoding is real).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int pixelWidth, pixelHeight;

		public int width { get { return pixelWidth; } }
		public int height { get { return pixelHeight; } }
	}

	public sealed class Sprite : Object
	{
	}

	public sealed class Texture2D : Texture
	{
		Color[] pixels;

		Texture2D() : this(1, 1) { }

		public Texture2D(int width, int height)
		{
			pixelWidth = width;
			pixelHeight = height;
			pixels = new Color[width * height];
		}

		internal static Texture2D FromImageBytes(byte[] data)
		{
			int w = 0, h = 0;
			// Only the width and height are read, from bytes 16 to 23 of a PNG; the pixels stay
			// all zero and any other data gives a 0 × 0 texture, whereas Unity decodes the whole
			// image.
			if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
			{
				w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			}
			return new Texture2D(w, h);
		}

		int Index(int x, int y)
		{
			x %= pixelWidth;
			y %= pixelHeight;
			if (x < 0) x += pixelWidth;
			if (y < 0) y += pixelHeight;
			return y * pixelWidth + x;
		}

		public Color GetPixel(int x, int y) { return pixels.Length == 0 ? new Color(0f, 0f, 0f, 0f) : pixels[Index(x, y)]; }

		public void SetPixel(int x, int y, Color color)
		{
			if (pixels.Length > 0) pixels[Index(x, y)] = color;
		}

		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			for (int y = pixelHeight - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < pixelWidth; x++)
				{
					Color c = pixels[y * pixelWidth + x];
					raw.WriteByte(ToByte(c.r));
					raw.WriteByte(ToByte(c.g));
					raw.WriteByte(ToByte(c.b));
					raw.WriteByte(ToByte(c.a));
				}
			}
			MemoryStream compressed = new MemoryStream();
			using (ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true)) raw.WriteTo(zlib);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] header = new byte[13];
			WriteInt(header, 0, pixelWidth);
			WriteInt(header, 4, pixelHeight);
			header[8] = 8;
			header[9] = 6;
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", compressed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte ToByte(float value) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(value) * 255f); }

		static void WriteInt(byte[] buffer, int offset, int value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		static void WriteChunk(Stream stream, string type, byte[] data)
		{
			byte[] chunk = new byte[data.Length + 12];
			WriteInt(chunk, 0, data.Length);
			for (int i = 0; i < 4; i++) chunk[4 + i] = (byte)type[i];
			Array.Copy(data, 0, chunk, 8, data.Length);
			uint crc = 0xFFFFFFFFu;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= chunk[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			}
			WriteInt(chunk, 8 + data.Length, (int)~crc);
			stream.Write(chunk, 0, chunk.Length);
		}
	}
}
