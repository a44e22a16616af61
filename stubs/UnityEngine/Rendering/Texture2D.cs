// Stands in for the engine's Texture2D: pixels kept in memory, PNG written for real, loaded images keep their bytes and size.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public sealed class Texture2D : Texture
	{
		Color[] pixels;
		byte[] image;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.format = format;
			name = string.Empty;
			Size(width, height);
		}

		public TextureFormat format { get; private set; }

		void Size(int w, int h)
		{
			texWidth = Math.Max(w, 0);
			texHeight = Math.Max(h, 0);
			pixels = new Color[texWidth * texHeight];
		}

		int Index(int x, int y)
		{
			x = Math.Clamp(x, 0, Math.Max(texWidth - 1, 0));
			y = Math.Clamp(y, 0, Math.Max(texHeight - 1, 0));
			return y * texWidth + x;
		}

		public Color GetPixel(int x, int y)
		{
			return pixels.Length == 0 ? new Color(0f, 0f, 0f, 0f) : pixels[Index(x, y)];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < texWidth && y < texHeight)
			{
				pixels[y * texWidth + x] = color;
			}
		}

		public Color[] GetPixels()
		{
			return (Color[])pixels.Clone();
		}

		public void SetPixels(Color[] colors)
		{
			Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
		}

		public Color32[] GetPixels32()
		{
			Color32[] result = new Color32[pixels.Length];
			for (int i = 0; i < pixels.Length; i++)
			{
				result[i] = pixels[i];
			}
			return result;
		}

		public void SetPixels32(Color32[] colors)
		{
			for (int i = 0; i < Math.Min(colors.Length, pixels.Length); i++)
			{
				pixels[i] = colors[i];
			}
		}

		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		/// <summary>
		/// Unity converts the texture to a compressed format here; this stub keeps the format and
		/// pixels as they are.
		/// </summary>
		public void Compress(bool highQuality) { }

		public bool Resize(int width, int height)
		{
			Size(width, height);
			return true;
		}

		/// <summary>Nothing is rendered, so the pixels read from the screen are blank.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
			{
				for (int x = 0; x < (int)source.width; x++)
				{
					SetPixel(destX + x, destY + y, new Color(0f, 0f, 0f, 1f));
				}
			}
		}

		/// <summary>Keeps the bytes and takes the size from a PNG or JPEG header; the pixels stay blank.</summary>
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (data == null || !ImageSize(data, out w, out h))
			{
				return false;
			}
			// Unity also switches the texture's format to match the loaded image; here format
			// stays as it was constructed.
			Size(w, h);
			image = (byte[])data.Clone();
			return true;
		}

		static bool ImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return true;
			}
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length && d[i] == 0xFF)
				{
					byte marker = d[i + 1];
					int length = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						h = (d[i + 5] << 8) | d[i + 6];
						w = (d[i + 7] << 8) | d[i + 8];
						return true;
					}
					i += 2 + length;
				}
			}
			return false;
		}

		/// <summary>The loaded image as it came, or the kept pixels written as an RGBA PNG.</summary>
		public byte[] EncodeToPNG()
		{
			if (image != null)
			{
				return (byte[])image.Clone();
			}
			byte[] raw = new byte[texHeight * (texWidth * 4 + 1)];
			int o = 0;
			for (int y = texHeight - 1; y >= 0; y--)
			{
				raw[o++] = 0;
				for (int x = 0; x < texWidth; x++)
				{
					Color32 c = pixels[y * texWidth + x];
					raw[o++] = c.r;
					raw[o++] = c.g;
					raw[o++] = c.b;
					raw[o++] = c.a;
				}
			}
			using (MemoryStream png = new MemoryStream())
			{
				png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
				byte[] header = new byte[13];
				BigEndian(header, 0, texWidth);
				BigEndian(header, 4, texHeight);
				header[8] = 8;
				header[9] = 6;
				Chunk(png, "IHDR", header);
				using (MemoryStream packed = new MemoryStream())
				{
					using (ZLibStream zlib = new ZLibStream(packed, CompressionLevel.Optimal, true))
					{
						zlib.Write(raw, 0, raw.Length);
					}
					Chunk(png, "IDAT", packed.ToArray());
				}
				Chunk(png, "IEND", new byte[0]);
				return png.ToArray();
			}
		}

		static void BigEndian(byte[] b, int at, int v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		static void Chunk(Stream png, string type, byte[] data)
		{
			byte[] head = new byte[8];
			BigEndian(head, 0, data.Length);
			for (int i = 0; i < 4; i++)
			{
				head[4 + i] = (byte)type[i];
			}
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= i < 8 ? head[i] : data[i - 8];
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
				}
			}
			byte[] tail = new byte[4];
			BigEndian(tail, 0, (int)~crc);
			png.Write(head, 0, 8);
			png.Write(data, 0, data.Length);
			png.Write(tail, 0, 4);
		}

		/// <summary>Places the textures side by side in rows no wider than maximumAtlasSize and copies their pixels in.</summary>
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
		{
			int[] xs = new int[textures.Length], ys = new int[textures.Length];
			int x = 0, y = 0, rowHeight = 0, atlasWidth = 0;
			for (int i = 0; i < textures.Length; i++)
			{
				Texture2D t = textures[i];
				if (x > 0 && x + t.width > maximumAtlasSize)
				{
					x = 0;
					y += rowHeight + padding;
					rowHeight = 0;
				}
				xs[i] = x;
				ys[i] = y;
				x += t.width + padding;
				rowHeight = Math.Max(rowHeight, t.height);
				atlasWidth = Math.Max(atlasWidth, x - padding);
			}
			// Unity scales textures down so the atlas fits maximumAtlasSize, while here a texture
			// wider than the limit still gets its own row and widens the atlas.
			// makeNoLongerReadable is ignored.
			Size(Math.Max(atlasWidth, 1), Math.Max(y + rowHeight, 1));
			Rect[] rects = new Rect[textures.Length];
			for (int i = 0; i < textures.Length; i++)
			{
				Texture2D t = textures[i];
				for (int ty = 0; ty < t.height; ty++)
				{
					for (int tx = 0; tx < t.width; tx++)
					{
						SetPixel(xs[i] + tx, ys[i] + ty, t.GetPixel(tx, ty));
					}
				}
				rects[i] = new Rect((float)xs[i] / texWidth, (float)ys[i] / texHeight, (float)t.width / texWidth, (float)t.height / texHeight);
			}
			return rects;
		}
	}
}
