// Stand-in for XNA 3.1's SpriteBlendMode, SaveStateMode and the
// SpriteBatch.Begin(SpriteBlendMode, SpriteSortMode, SaveStateMode, Matrix)
// overload, which MonoGame dropped. It hands on to MonoGame's Begin.
// MonoGame's SpriteBatch sets its own device state on every Begin, and the
// board sets its own at the start of every frame, so SaveStateMode has
// nothing left to restore.
namespace Microsoft.Xna.Framework.Graphics
{
	public enum SpriteBlendMode
	{
		None,
		AlphaBlend,
	}

	public enum SaveStateMode
	{
		None,
		SaveState,
	}

	public static class SpriteBatchCompat
	{
		public static void Begin(this SpriteBatch batch, SpriteBlendMode blend_mode, SpriteSortMode sort_mode,
			SaveStateMode state_mode, Matrix transform)
		{
			// XNA 3.1 blended with non-premultiplied alpha
			BlendState blend = blend_mode == SpriteBlendMode.AlphaBlend ? BlendState.NonPremultiplied : BlendState.Opaque;
			batch.Begin(sort_mode, blend, null, null, null, null, transform);
		}
	}
}
