// PNG encoding and decoding for the Texture2D stand-in (8-bit greyscale, RGB, palette and RGBA images; no interlacing).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	static class Png
	{
		static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		static uint[] s_Crc;

		static uint Crc(byte[] data, int start, int count)
		{
			if (s_Crc == null)
			{
				s_Crc = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					s_Crc[n] = c;
				}
			}
			uint crc = 0xFFFFFFFFu;
			for (int i = start; i < start + count; i++) crc = s_Crc[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFFu;
		}

		static void BigEndian(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
		static int ReadBE(byte[] b, int i) => (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];

		static void Chunk(Stream s, string type, byte[] data)
		{
			var buf = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type, 0, 4, buf, 0);
			Array.Copy(data, 0, buf, 4, data.Length);
			BigEndian(s, (uint)data.Length);
			s.Write(buf, 0, buf.Length);
			BigEndian(s, Crc(buf, 0, buf.Length));
		}

		// Pixels are stored bottom row first (as Unity's), PNG rows top first.
		internal static byte[] Encode(int w, int h, Color[] pixels)
		{
			var raw = new MemoryStream();
			for (int y = h - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < w; x++)
				{
					Color32 c = pixels[y * w + x];
					raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
				}
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			var ms = new MemoryStream();
			ms.Write(Signature, 0, Signature.Length);
			var ihdr = new MemoryStream();
			BigEndian(ihdr, (uint)w); BigEndian(ihdr, (uint)h);
			ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
			Chunk(ms, "IHDR", ihdr.ToArray());
			Chunk(ms, "IDAT", z.ToArray());
			Chunk(ms, "IEND", Array.Empty<byte>());
			return ms.ToArray();
		}

		internal static bool TryDecode(byte[] data, out int w, out int h, out Color[] pixels)
		{
			w = h = 0; pixels = null;
			if (data == null || data.Length < 8) return false;
			for (int i = 0; i < 8; i++) if (data[i] != Signature[i]) return false;
			int depth = 0, type = 0, interlace = 0;
			byte[] palette = null, trns = null;
			var idat = new MemoryStream();
			for (int p = 8; p + 8 <= data.Length;)
			{
				int len = ReadBE(data, p);
				string t = Encoding.ASCII.GetString(data, p + 4, 4);
				int d = p + 8;
				if (len < 0 || d + len > data.Length) return false;
				if (t == "IHDR") { w = ReadBE(data, d); h = ReadBE(data, d + 4); depth = data[d + 8]; type = data[d + 9]; interlace = data[d + 12]; }
				else if (t == "PLTE") palette = data.AsSpan(d, len).ToArray();
				else if (t == "tRNS") trns = data.AsSpan(d, len).ToArray();
				else if (t == "IDAT") idat.Write(data, d, len);
				else if (t == "IEND") break;
				p = d + len + 4;
			}
			int channels = type switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
			// The PNG standard also allows bit depths of 1, 2, 4 and 16 and interlaced images;
			// this decoder refuses them, so LoadImage gives false for such files.
			if (w <= 0 || h <= 0 || depth != 8 || channels == 0 || interlace != 0 || (type == 3 && palette == null)) return false;
			int stride = w * channels;
			var raw = new byte[(stride + 1) * h];
			try
			{
				idat.Position = 0;
				using var zs = new ZLibStream(idat, CompressionMode.Decompress);
				int read = 0, n;
				while (read < raw.Length && (n = zs.Read(raw, read, raw.Length - read)) > 0) read += n;
				if (read < raw.Length) return false;
			}
			catch (InvalidDataException) { return false; }
			var prev = new byte[stride];
			var cur = new byte[stride];
			pixels = new Color[w * h];
			for (int y = 0; y < h; y++)
			{
				int filter = raw[y * (stride + 1)];
				Array.Copy(raw, y * (stride + 1) + 1, cur, 0, stride);
				for (int i = 0; i < stride; i++)
				{
					int a = i >= channels ? cur[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
					int add = filter switch
					{
						1 => a,
						2 => b,
						3 => (a + b) / 2,
						4 => Paeth(a, b, c),
						_ => 0,
					};
					cur[i] = (byte)(cur[i] + add);
				}
				int row = (h - 1 - y) * w;
				for (int x = 0; x < w; x++)
				{
					int o = x * channels;
					byte r, g, bl, al = 255;
					switch (type)
					{
						case 0: r = g = bl = cur[o]; if (trns != null && trns.Length >= 2 && cur[o] == trns[1]) al = 0; break;
						case 4: r = g = bl = cur[o]; al = cur[o + 1]; break;
						case 3:
							int idx = cur[o];
							if (idx * 3 + 2 >= palette.Length) return false;
							r = palette[idx * 3]; g = palette[idx * 3 + 1]; bl = palette[idx * 3 + 2];
							if (trns != null && idx < trns.Length) al = trns[idx];
							break;
						// The PNG standard lets a tRNS chunk mark one RGB colour as transparent;
						// that chunk is ignored here, so those pixels stay opaque.
						case 2: r = cur[o]; g = cur[o + 1]; bl = cur[o + 2]; break;
						default: r = cur[o]; g = cur[o + 1]; bl = cur[o + 2]; al = cur[o + 3]; break;
					}
					pixels[row + x] = new Color32(r, g, bl, al);
				}
				(prev, cur) = (cur, prev);
			}
			return true;
		}

		static int Paeth(int a, int b, int c)
		{
			int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
			return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
		}
	}
}
