// Stand-in for the XACT sound bank, whose project can't be built here.
// PlayCue(name) plays that cue's wav from the content folder through
// MonoGame's SoundEffect.
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Melveren
{
	public class SoundBank
	{
		string m_folder;
		Dictionary<string, SoundEffect> m_cues = new Dictionary<string, SoundEffect>();

		public SoundBank(string folder)
		{
			m_folder = folder;
		}

		public void PlayCue(string name)
		{
			SoundEffect effect;
			if (!m_cues.TryGetValue(name, out effect))
			{
				using (var stream = TitleContainer.OpenStream(Path.Combine(m_folder, name + ".wav")))
					effect = SoundEffect.FromStream(stream);
				m_cues[name] = effect;
			}
			effect.Play();
		}
	}
}
