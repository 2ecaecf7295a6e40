// Stand-in for the Unity engine: the PNG reading and writing behind Texture2D.LoadImage/EncodeToPNG (8-bit, non-interlaced), and CRC-32.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Writes and reads PNG byte streams for the texture code. Encode turns the pixels into
	/// top-down rows, each led by filter byte 0, and compresses them with ZLibStream. It then wraps
	/// header, data and end chunks, each closed by a CRC from Crc32's lookup table. Decode gathers
	/// the header, palette, transparency and data chunks, inflates the data and undoes each row's
	/// filter against the row above. It then maps every pixel to a Color32, with rows back in
	/// bottom-up order; any failure inside gives false.
	/// </summary>
	internal static class Crc32
	{
		private static readonly uint[] s_Table = BuildTable();

		private static uint[] BuildTable()
		{
			uint[] table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
				{
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				}
				table[n] = c;
			}
			return table;
		}

		public static uint Compute(byte[] data, int offset, int count)
		{
			uint crc = 0xFFFFFFFFu;
			for (int i = offset; i < offset + count; i++)
			{
				crc = s_Table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			}
			return crc ^ 0xFFFFFFFFu;
		}
	}

	internal static class PngCodec
	{
		private static readonly byte[] s_Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

		// Unity's row 0 is the bottom one, PNG's the top one.
		public static byte[] Encode(int width, int height, Color32[] pixels)
		{
			byte[] raw = new byte[(width * 4 + 1) * height];
			for (int y = 0; y < height; y++)
			{
				int row = (height - 1 - y) * (width * 4 + 1);
				for (int x = 0; x < width; x++)
				{
					Color32 c = pixels[y * width + x];
					raw[row + 1 + x * 4] = c.r;
					raw[row + 2 + x * 4] = c.g;
					raw[row + 3 + x * 4] = c.b;
					raw[row + 4 + x * 4] = c.a;
				}
			}
			MemoryStream output = new MemoryStream();
			output.Write(s_Signature, 0, s_Signature.Length);
			byte[] header = new byte[13];
			WriteInt(header, 0, width);
			WriteInt(header, 4, height);
			header[8] = 8;
			header[9] = 6;
			WriteChunk(output, "IHDR", header);
			MemoryStream compressed = new MemoryStream();
			using (ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
			{
				zlib.Write(raw, 0, raw.Length);
			}
			WriteChunk(output, "IDAT", compressed.ToArray());
			WriteChunk(output, "IEND", new byte[0]);
			return output.ToArray();
		}

		public static bool Decode(byte[] data, out int width, out int height, out Color32[] pixels)
		{
			width = 0;
			height = 0;
			pixels = null;
			if (data == null || data.Length < 33)
			{
				return false;
			}
			for (int i = 0; i < s_Signature.Length; i++)
			{
				if (data[i] != s_Signature[i])
				{
					return false;
				}
			}
			int depth = 0;
			int colorType = 0;
			byte[] palette = null;
			byte[] transparency = null;
			MemoryStream idat = new MemoryStream();
			int pos = 8;
			try
			{
				while (pos + 8 <= data.Length)
				{
					int length = ReadInt(data, pos);
					string type = Encoding.ASCII.GetString(data, pos + 4, 4);
					int start = pos + 8;
					if (type == "IHDR")
					{
						width = ReadInt(data, start);
						height = ReadInt(data, start + 4);
						depth = data[start + 8];
						colorType = data[start + 9];
						if (data[start + 12] != 0)
						{
							return false;
						}
					}
					else if (type == "PLTE")
					{
						palette = new byte[length];
						Array.Copy(data, start, palette, 0, length);
					}
					else if (type == "tRNS")
					{
						transparency = new byte[length];
						Array.Copy(data, start, transparency, 0, length);
					}
					else if (type == "IDAT")
					{
						idat.Write(data, start, length);
					}
					else if (type == "IEND")
					{
						break;
					}
					pos = start + length + 4;
				}
				int channels = colorType == 0 || colorType == 3 ? 1 : colorType == 2 ? 3 : colorType == 4 ? 2 : colorType == 6 ? 4 : 0;
				if (depth != 8 || channels == 0 || width <= 0 || height <= 0 || (colorType == 3 && palette == null))
				{
					return false;
				}
				idat.Position = 0;
				MemoryStream inflated = new MemoryStream();
				using (ZLibStream zlib = new ZLibStream(idat, CompressionMode.Decompress))
				{
					zlib.CopyTo(inflated);
				}
				byte[] raw = inflated.ToArray();
				int stride = width * channels;
				if (raw.Length < (stride + 1) * height)
				{
					return false;
				}
				byte[] previous = new byte[stride];
				byte[] current = new byte[stride];
				pixels = new Color32[width * height];
				for (int y = 0; y < height; y++)
				{
					int filter = raw[y * (stride + 1)];
					Array.Copy(raw, y * (stride + 1) + 1, current, 0, stride);
					Unfilter(filter, current, previous, channels);
					for (int x = 0; x < width; x++)
					{
						pixels[(height - 1 - y) * width + x] = ToColor(current, x * channels, colorType, palette, transparency);
					}
					byte[] swap = previous;
					previous = current;
					current = swap;
				}
				return true;
			}
			catch (Exception)
			{
				pixels = null;
				return false;
			}
		}

		private static void Unfilter(int filter, byte[] line, byte[] previous, int bpp)
		{
			for (int i = 0; i < line.Length; i++)
			{
				int a = i >= bpp ? line[i - bpp] : 0;
				int b = previous[i];
				int c = i >= bpp ? previous[i - bpp] : 0;
				int add = 0;
				switch (filter)
				{
					case 1: add = a; break;
					case 2: add = b; break;
					case 3: add = (a + b) / 2; break;
					case 4: add = Paeth(a, b, c); break;
				}
				line[i] = (byte)(line[i] + add);
			}
		}

		private static int Paeth(int a, int b, int c)
		{
			int p = a + b - c;
			int pa = Math.Abs(p - a);
			int pb = Math.Abs(p - b);
			int pc = Math.Abs(p - c);
			return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
		}

		private static Color32 ToColor(byte[] line, int i, int colorType, byte[] palette, byte[] transparency)
		{
			switch (colorType)
			{
				case 0:
					return new Color32(line[i], line[i], line[i], 255);
				case 2:
					return new Color32(line[i], line[i + 1], line[i + 2], 255);
				case 3:
					int index = line[i];
					byte alpha = transparency != null && index < transparency.Length ? transparency[index] : (byte)255;
					return new Color32(palette[index * 3], palette[index * 3 + 1], palette[index * 3 + 2], alpha);
				case 4:
					return new Color32(line[i], line[i], line[i], line[i + 1]);
				default:
					return new Color32(line[i], line[i + 1], line[i + 2], line[i + 3]);
			}
		}

		private static void WriteChunk(Stream output, string type, byte[] content)
		{
			byte[] chunk = new byte[content.Length + 12];
			WriteInt(chunk, 0, content.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
			Array.Copy(content, 0, chunk, 8, content.Length);
			WriteInt(chunk, content.Length + 8, (int)Crc32.Compute(chunk, 4, content.Length + 4));
			output.Write(chunk, 0, chunk.Length);
		}

		private static void WriteInt(byte[] buffer, int offset, int value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		private static int ReadInt(byte[] buffer, int offset)
		{
			return (buffer[offset] << 24) | (buffer[offset + 1] << 16) | (buffer[offset + 2] << 8) | buffer[offset + 3];
		}
	}
}
