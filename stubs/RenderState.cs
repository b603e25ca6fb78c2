// Stand-in for XNA 3.1's GraphicsDevice.RenderState, which MonoGame dropped.
// The states the board sets are mapped onto MonoGame's BlendState and
// DepthStencilState; the blend factors are remembered between calls, as
// the device remembered them in XNA 3.1.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Microsoft.Xna.Framework.Graphics
{
	public class RenderState
	{
		GraphicsDevice m_device;
		bool m_alpha_blend;
		Blend m_source_blend = Blend.One;
		Blend m_destination_blend = Blend.Zero;
		Dictionary<(Blend, Blend), BlendState> m_blend_states = new Dictionary<(Blend, Blend), BlendState>();

		public RenderState(GraphicsDevice device)
		{
			m_device = device;
		}

		/// <summary>
		/// Only setters exist here, unlike XNA 3.1, whose RenderState properties can also be read.
		/// </summary>
		public bool AlphaBlendEnable { set { m_alpha_blend = value; ApplyBlend(); } }
		public Blend SourceBlend { set { m_source_blend = value; ApplyBlend(); } }
		public Blend DestinationBlend { set { m_destination_blend = value; ApplyBlend(); } }

		public bool DepthBufferEnable
		{
			set { m_device.DepthStencilState = value ? DepthStencilState.Default : DepthStencilState.None; }
		}

		void ApplyBlend()
		{
			if (!m_alpha_blend)
			{
				m_device.BlendState = BlendState.Opaque;
				return;
			}
			BlendState state;
			if (!m_blend_states.TryGetValue((m_source_blend, m_destination_blend), out state))
			{
				state = new BlendState();
				state.ColorSourceBlend = state.AlphaSourceBlend = m_source_blend;
				state.ColorDestinationBlend = state.AlphaDestinationBlend = m_destination_blend;
				m_blend_states[(m_source_blend, m_destination_blend)] = state;
			}
			m_device.BlendState = state;
		}
	}

	public static class RenderStateCompat
	{
		static ConditionalWeakTable<GraphicsDevice, RenderState> s_states = new ConditionalWeakTable<GraphicsDevice, RenderState>();

		extension(GraphicsDevice device)
		{
			public RenderState RenderState
			{
				get { return s_states.GetValue(device, d => new RenderState(d)); }
			}
		}
	}
}
