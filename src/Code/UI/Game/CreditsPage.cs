/*
 * Draws a fixed, centered credits window each frame and closes the page on a confirm or cancel
 * press. Drawing sits between UIBegin and UIEnd, which start and end the page's renderer. Input is
 * read after drawing, and a press plays the menu cue and pops this page.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Melveren.UI {
	public class CreditsPage : UIPage {
		public override void Update(MainUI ui, float delta_t) {
			// UIBegin must run before any write because it begins the renderer.
			UIRenderer r = UIBegin();

			r.WindowStartCentered(30, 500, 505);
			r.WriteLineCentered("Credits", Color.White, 2.0f);
			r.WriteLine("", Color.White);
			r.WriteLineCentered("Code & Design: Sam \"Coder\" Example", Color.White);
			r.WriteLineCentered("Gfx & Audio: Kim \"Artist\" Sample", Color.White);
			// Blank lines act as spacers; the 2.0f scale below gives a taller gap.
			r.WriteLine("", Color.White);
			r.WriteLineCentered("Thanks", Color.White, 2.0f);
			r.WriteLineCentered("Pat Placeholder", Color.White, 0.7f);
			r.WriteLineCentered("Lee Anonymous / Bungie", Color.White, 0.7f);
			r.WriteLineCentered("Robin Person / Microsoft XNA team", Color.White, 0.7f);
			r.WriteLine("", Color.White, 2.0f);
			r.WriteLineCentered("Uses the Pen Mark MF font © 1995 Jamie Q. Writer", Color.White, 0.7f);
			r.WriteLineCentered("Font supplied by http://www.1001freefonts.com/", Color.White, 0.7f);
			r.WriteLine("", Color.White, 1.0f);
			r.WriteLineCentered("Press A or left mouse to continue..", Color.White);
			r.WindowEnd();
			
			UIEnd();

			// B and Esc also close the page, even though the prompt names only A and the mouse.
			if (Controller.WasPressed(ControllerButton.A) || Controller.WasPressed(ControllerButton.B) || Controller.WasPressed(ControllerButton.KeyEsc) || Controller.WasPressed(ControllerButton.MouseLeft)) {
				m_res.sound_bank.PlayCue("MenuSelect");
				ui.PopPage();
			}
		}
	}
}
