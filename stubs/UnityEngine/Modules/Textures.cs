// A stand-in for the Unity engine (not Unity itself): textures as holders of their size, settings and
// (for Texture2D) pixels kept in memory. Nothing reaches a graphics device.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7 }

	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; } = 1;
	}

	public sealed class Texture2D : Texture
	{
		Color[] m_Pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Width = Math.Max(0, width);
			m_Height = Math.Max(0, height);
			this.format = format;
			m_Pixels = new Color[m_Width * m_Height];
		}

		public TextureFormat format { get; private set; }

		Color[] Pixels
		{
			get
			{
				if (m_Pixels == null || m_Pixels.Length != m_Width * m_Height) m_Pixels = new Color[m_Width * m_Height];
				return m_Pixels;
			}
		}

		// 座標は wrapMode に従って折り返すか端に寄せる
		int Index(int x, int y)
		{
			if (wrapMode == TextureWrapMode.Repeat)
			{
				x = ((x % m_Width) + m_Width) % m_Width;
				y = ((y % m_Height) + m_Height) % m_Height;
			}
			else
			{
				x = Mathf.Clamp(x, 0, m_Width - 1);
				y = Mathf.Clamp(y, 0, m_Height - 1);
			}
			return y * m_Width + x;
		}

		public Color GetPixel(int x, int y) { return m_Width == 0 || m_Height == 0 ? Color.clear : Pixels[Index(x, y)]; }
		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
			Pixels[y * m_Width + x] = color;
		}
		public Color[] GetPixels() { return (Color[])Pixels.Clone(); }
		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != m_Width * m_Height) throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, Pixels, colors.Length);
		}

		// 矩形の範囲 (左下から行ごと)
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			CheckBlock(x, y, blockWidth, blockHeight);
			Color[] px = Pixels, result = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++) Array.Copy(px, (y + j) * m_Width + x, result, j * blockWidth, blockWidth);
			return result;
		}
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			CheckBlock(x, y, blockWidth, blockHeight);
			if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least blockWidth*blockHeight");
			Color[] px = Pixels;
			for (int j = 0; j < blockHeight; j++) Array.Copy(colors, j * blockWidth, px, (y + j) * m_Width + x, blockWidth);
		}
		void CheckBlock(int x, int y, int w, int h)
		{
			if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > m_Width || y + h > m_Height) throw new ArgumentException("Texture rectangle is out of bounds");
		}

		public bool Resize(int width, int height)
		{
			m_Width = Math.Max(0, width);
			m_Height = Math.Max(0, height);
			m_Pixels = new Color[m_Width * m_Height];
			return true;
		}

		// 描画先から読む: 何も描かれていないので、読んだ範囲は透明の黒になる
		public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
		/// <summary>
		/// Unity copies this rectangle from the currently active RenderTexture, or from the screen,
		/// into the texture; this stub never reads RenderTexture.active and ignores
		/// recalculateMipMaps.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			int w = (int)source.width, h = (int)source.height;
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++) SetPixel(destX + x, destY + y, Color.clear);
		}

		// PNG (8 ビット RGBA) に符号化する。行は下から上に持っているので上から書き出す
		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			Color[] px = Pixels;
			for (int y = m_Height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < m_Width; x++)
				{
					Color32 c = px[y * m_Width + x];
					raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
				}
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(new Span<byte>(ihdr, 0, 4), m_Width);
			BinaryPrimitives.WriteInt32BigEndian(new Span<byte>(ihdr, 4, 4), m_Height);
			ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			BinaryPrimitives.WriteInt32BigEndian(new Span<byte>(head, 0, 4), data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFFu;
			for (int i = 4; i < 8; i++) crc = Crc(crc, head[i]);
			foreach (byte b in data) crc = Crc(crc, b);
			byte[] tail = new byte[4];
			BinaryPrimitives.WriteUInt32BigEndian(tail, crc ^ 0xFFFFFFFFu);
			s.Write(tail, 0, 4);
		}
		static uint Crc(uint crc, byte b)
		{
			crc ^= b;
			for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			return crc;
		}

		// 装置へ送る処理: 画素はすでに手元にある
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		/// <summary>
		/// All three Apply overloads do nothing here. In Unity, Apply uploads the pixels to the
		/// GPU, and makeNoLongerReadable set to true frees the CPU copy so that later GetPixels
		/// calls fail. In this stub the pixels stay readable.
		/// </summary>
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
	}

	public sealed class Cubemap : Texture { }

	public class RenderTexture : Texture
	{
		static RenderTexture s_Active;

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_Width = width; m_Height = height; this.depth = depth; this.format = format;
		}

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public int antiAliasing { get; set; } = 1;

		public static RenderTexture active { get { return s_Active; } set { s_Active = value; } }

		public bool Create() { return true; }
		public void Release() { }

		public static RenderTexture GetTemporary(int width, int height) { return GetTemporary(width, height, 0, RenderTextureFormat.Default); }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default); }
		/// <summary>
		/// Unity reuses textures from a pool of temporaries, and ReleaseTemporary returns them to
		/// that pool. Here every call builds a new RenderTexture, and Create allocates nothing.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
		{
			RenderTexture rt = new RenderTexture(width, height, depthBuffer, format);
			rt.Create();
			return rt;
		}
		public static void ReleaseTemporary(RenderTexture temp) { if (temp != null) temp.Release(); }
	}

	public struct WebCamDevice
	{
		public string name { get; internal set; }
		public bool isFrontFacing { get; internal set; }
	}

	// カメラ装置はないので devices は空、再生しても映像は来ない
	public sealed class WebCamTexture : Texture
	{
		public WebCamTexture() { }
		public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
		{
			m_Width = requestedWidth; m_Height = requestedHeight;
		}

		public static WebCamDevice[] devices { get { return new WebCamDevice[0]; } }
		public bool isPlaying { get; private set; }
		public bool didUpdateThisFrame { get { return false; } }
		public int videoRotationAngle { get { return 0; } }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

}
