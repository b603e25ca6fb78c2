// Stand-in for XNA 3.1's Texture2D.GenerateMipMaps(TextureFilter), which
// MonoGame dropped: fills every lower mip level from level 0, each texel
// the average of the 2x2 texels above it.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
	public static class TextureCompat
	{
		public static void GenerateMipMaps(this Texture2D tex, TextureFilter filter)
		{
			int w = tex.Width, h = tex.Height;
			var src = new Color[w * h];
			tex.GetData(src);
			for (int level = 1; level < tex.LevelCount; level++)
			{
				int nw = Math.Max(1, w / 2), nh = Math.Max(1, h / 2);
				var dst = new Color[nw * nh];
				for (int y = 0; y < nh; y++)
				{
					for (int x = 0; x < nw; x++)
					{
						Vector4 sum = Vector4.Zero;
						for (int i = 0; i < 4; i++)
							sum += src[Math.Min(x * 2 + (i & 1), w - 1) + Math.Min(y * 2 + (i >> 1), h - 1) * w].ToVector4();
						dst[x + y * nw] = new Color(sum * 0.25f);
					}
				}
				tex.SetData(level, null, dst, 0, dst.Length);
				src = dst;
				w = nw;
				h = nh;
			}
		}
	}
}
