/*
 * Holds a row-major CPU array of width×height colors, where pixel (x,y) is at x + y*width, which
 * the methods clear, fill, scroll, recolor and outline. Reading Texture uploads the current array
 * into a new GPU texture. Scroll and SurroundAlphaByColor read the old array and write into a
 * fresh one, so pixels they write are never read again in the same pass.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Melveren
{
	public class TexturePainter
	{
		private GraphicsDevice m_device;
		private int m_width, m_height;
		private bool m_do_mipmaps;
		private Color[] m_data;
		
		/// <summary>
		/// Every read builds and uploads a new Texture2D, with mipmaps only if they were requested
		/// at construction.
		/// </summary>
		public Texture2D Texture { get {
			var tex = new Texture2D(m_device, m_width, m_height, m_do_mipmaps, SurfaceFormat.Color);
			tex.SetData(m_data);
			if (m_do_mipmaps)
				tex.GenerateMipMaps(TextureFilter.Linear);
			return tex;
		} }
		public int Width { get { return m_width; } }
		public int Height { get { return m_height; } }

		public TexturePainter(GraphicsDevice dev, int w, int h, bool do_mipmaps)
		{
			m_device = dev;
			m_width = w;
			m_height = h;
			m_data = new Color[m_width * m_height];
			m_do_mipmaps = do_mipmaps;

			// A new painter starts as opaque black.
			Clear(Color.Black);
		}

		public void Clear(Color c)
		{
			for (int i = 0; i < m_data.Length; ++i)
				m_data[i] = c;
		}

		public void MakeColorTransparent(Color c)
		{
			// Only exact color matches change, and they become all-zero transparent.
			Color cc = new Color(0, 0, 0, 0);
			for (int i = 0; i < m_data.Length; ++i)
				if (m_data[i] == c)
					m_data[i] = cc;
		}

		public void FillRect(Color c, Rectangle rect)
		{
			FillRect(c, rect.X, rect.Y, rect.Width, rect.Height);
		}

		public void FillRect(Color c, int x, int y, int w, int h)
		{
			// make sure the rect is really a rect
			if (w < 0) { w = -w; x -= w; }
			if (h < 0) { h = -h; y -= h; }

			// clip to edges
			if (x < 0) { w -= -x; x = 0; }
			if (y < 0) { h -= -y; y = 0; }
			// Clipping example with width 10: x=-3, w=5 becomes x=0, w=2, and x=8, w=5 becomes
			// w=2.
			if (x + w > m_width) { w -= ((x + w) - m_width); }
			if (y + h > m_height) { h -= ((y + h) - m_height); }

			if (w <= 0 || h <= 0)
				return;

			// Fills row by row, starting each row at x + y*width and writing w pixels to the
			// right.
			while (h-- > 0)
			{
				int ptr = x + (y++ * m_width);
				int ww = w;
				while (ww-- > 0)
				{
					m_data[ptr++] = c;
				}
			}
		}

		public void Scroll(int xd, int yd)
		{
			if (xd == 0 && yd == 0)
				return;

			int sx = MathUtil.WrapRange(-xd, 0, Width);
			int sy = MathUtil.WrapRange(-yd, 0, Height);

			// The old array stays as the read source while the new one is filled.
			Color[] src = m_data;
			m_data = new Color[src.Length];

			int w = Width, h = Height;
			int t = 0, st;
			for (int y = 0; y < h; y++)
			{
				int syp = sy * Width;
				st = sx;
				// st walks source columns from sx and wraps to 0 past the right edge, and sy wraps
				// the same way per row, so pixels pushed off one edge reappear on the opposite
				// edge.
				for (int x = 0; x < w; ++x)
				{
					m_data[t++] = src[syp + st];
					st = (st + 1) % w;
				}
				sy = (sy + 1) % h;
			}
		}

		/// <summary>
		/// Out-of-range coordinates read the nearest edge pixel, e.g. (-5, height+2) reads (0,
		/// height-1).
		/// </summary>
		public Color GetClamped(int x, int y)
		{
			if (x < 0) x = 0;
			if (y < 0) y = 0;
			if (x >= m_width) x = m_width - 1;
			if (y >= m_height) y = m_height - 1;
			return m_data[x + y * m_width];
		}

		/// <summary>
		/// Fully transparent pixels with an opaque left, right, upper or lower neighbour in the old
		/// array take color c, drawing a one-pixel outline. Because neighbours are read from src,
		/// new outline pixels never spread the outline further.
		/// </summary>
		public void SurroundAlphaByColor(Color c)
		{
			Color[] src = m_data;
			m_data = new Color[src.Length];

			int max_x = m_width - 1, max_y = m_height - 1;
			int index = 0;
			for (int y = 0; y < m_height; ++y)
			{
				for (int x = 0; x < m_width; ++x)
				{
					if (src[index].A > 0)
						m_data[index] = src[index];
					else
					{
						bool make_this = false;
						// Each check first confirms the neighbour exists, so edge pixels never
						// index outside their row or the array.
						if (x > 0 && src[index - 1].A > 0)
							make_this = true;
						else if (x < max_x && src[index + 1].A > 0)
							make_this = true;
						else if (y > 0 && src[index - Width].A > 0)
							make_this = true;
						else if (y < max_y && src[index + Width].A > 0)
							make_this = true;

						if (make_this)
							m_data[index] = c;
						else
							m_data[index] = src[index];
					}

					++index;
				}
			}
		}
	}
}
