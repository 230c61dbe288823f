// Stand-in for UnityEngine's Texture2D: real 8-bit RGBA pixels (row 0 at the bottom), PNG load and encode.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine {
	public class Texture2D : Texture {
		byte[] m_data;	// RGBA, 4 bytes a pixel, rows from the bottom
		int m_width, m_height;
		TextureFormat m_format;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
		/// <summary>
		/// The mipmap and linear flags are ignored: there is one level and no colour-space
		/// handling, while Unity builds a mip chain when mipmap is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) {
			m_format = format;
			Allocate(width, height);
		}

		void Allocate(int w, int h) {
			m_width = Math.Max(0, w);
			m_height = Math.Max(0, h);
			m_data = new byte[m_width * m_height * 4];
		}

		/// <summary>
		/// Setting the size does nothing here, while Unity throws; only Resize and LoadImage change
		/// it.
		/// </summary>
		public override int width { get { return m_width; } set { } }
		public override int height { get { return m_height; } set { } }

		// Coordinates outside the texture wrap or clamp by wrapMode, as Unity's GetPixel does.
		int Index(int x, int y) {
			if (wrapMode == TextureWrapMode.Repeat) {
				x = ((x % m_width) + m_width) % m_width;
				y = ((y % m_height) + m_height) % m_height;
			} else {
				x = Mathf.Clamp(x, 0, m_width - 1);
				y = Mathf.Clamp(y, 0, m_height - 1);
			}
			return y * m_width + x;
		}

		Color32 Read(int i) {
			i *= 4;
			return new Color32(m_data[i], m_data[i + 1], m_data[i + 2], m_data[i + 3]);
		}

		void Write(int i, Color32 p) {
			i *= 4;
			// Every format is stored as 8-bit RGBA, and only RGB24 and RGB565 change a written
			// pixel (alpha set to 255); Unity keeps each format's precision, such as 4 bits a
			// channel in ARGB4444.
			bool opaque = m_format == TextureFormat.RGB24 || m_format == TextureFormat.RGB565;
			m_data[i] = p.r; m_data[i + 1] = p.g; m_data[i + 2] = p.b; m_data[i + 3] = opaque ? (byte)255 : p.a;
		}

		public Color GetPixel(int x, int y) {
			if (m_data.Length == 0) return Color.clear;
			return Read(Index(x, y));
		}

		public void SetPixel(int x, int y, Color color) {
			if (x < 0 || y < 0 || x >= m_width || y >= m_height) return;
			Write(y * m_width + x, color);
		}

		public Color[] GetPixels() { return GetPixels(0, 0, m_width, m_height); }

		// A block, row by row from its bottom row.
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) {
			if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > m_width || y + blockHeight > m_height)
				throw new ArgumentException("Texture rectangle is out of bounds");
			Color[] result = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					result[j * blockWidth + i] = Read((y + j) * m_width + x + i);
			return result;
		}

		public void SetPixels(Color[] colors) { SetPixels(0, 0, m_width, m_height, colors); }

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) {
			if (colors == null || colors.Length < blockWidth * blockHeight)
				throw new ArgumentException("Array size must be at least width*height");
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					SetPixel(x + i, y + j, colors[j * blockWidth + i]);
		}

		/// <summary>
		/// Empty here, since reads go straight to the pixel array; Unity uploads the changed pixels
		/// to the GPU.
		/// </summary>
		public void Apply() { }

		// As in Unity, the pixels are undefined after a resize (here: cleared).
		public bool Resize(int width, int height) {
			Allocate(width, height);
			return true;
		}

		// Decodes PNG or JPG bytes; the texture takes the image's size and RGBA32.
		public bool LoadImage(byte[] data) {
			if (data == null || data.Length == 0) return false;
			ImageResult img;
			try {
				img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			} catch (Exception) {
				return false;
			}
			if (img == null || img.Data == null) return false;
			m_format = TextureFormat.RGBA32;
			Allocate(img.Width, img.Height);
			int row = m_width * 4;
			for (int y = 0; y < m_height; y++) Buffer.BlockCopy(img.Data, (m_height - 1 - y) * row, m_data, y * row, row);
			return true;
		}

		public byte[] EncodeToPNG() {
			byte[] d = new byte[m_data.Length];
			int row = m_width * 4;
			for (int y = 0; y < m_height; y++) Buffer.BlockCopy(m_data, y * row, d, (m_height - 1 - y) * row, row);
			using (MemoryStream ms = new MemoryStream()) {
				new ImageWriter().WritePng(d, m_width, m_height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
				return ms.ToArray();
			}
		}
	}
}
