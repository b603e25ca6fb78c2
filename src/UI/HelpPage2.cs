/*
 * Second help page: each frame it draws a centered, semi-transparent window listing gamepad
 * controls. On A, B, Esc or left mouse it plays the menu sound and replaces itself with the
 * mouse-controls page.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Melveren.UI
{
	public class HelpPage2 : UIPage
	{
		public override void Update(MainUI ui, float delta_t)
		{
			// All drawing for the frame happens between UIBegin and UIEnd.
			var r = UIBegin();

			// An alpha of 180 out of 255 gives a mostly opaque black backdrop.
			r.WindowStartCentered(50, 600, 370, new Color(0, 0, 0, 180));
			r.WriteLineCentered("Gamepad controls", Color.White, 2);
			r.WriteLine("", Color.White);
			r.WriteLineCentered("Control the active selection with the left thumbstick or the", Color.White);
			r.WriteLineCentered("digital pad. Rotate the camera with the right thumbstick.", Color.White);
			r.WriteLineCentered("Change the active button/wall with the LB and RB -buttons.", Color.White);
			r.WriteLineCentered("Rotate the active wall with the LT an RT -triggers.", Color.White);
			r.WriteLineCentered("Press A to move the button/place the wall.", Color.White);
			r.WriteLineCentered("Press start to pause/end the game.", Color.White);

			r.WriteLine("", Color.White, 1);
			r.WriteLineCentered("Press A or left mouse to continue..", Color.White);

			r.WindowEnd();

			UIEnd();

			// B and Esc also advance, though the prompt names only A and left mouse.
			if (Controller.WasPressed(ControllerButton.A) ||
				Controller.WasPressed(ControllerButton.B) ||
				Controller.WasPressed(ControllerButton.KeyEsc) ||
				Controller.WasPressed(ControllerButton.MouseLeft))
			{
				m_res.sound_bank.PlayCue("MenuSelect");
				// Popping before pushing swaps this page for HelpPage3 instead of stacking it on
				// top.
				ui.PopPage();
				ui.PushPage(new HelpPage3());
			}
		}
	}
}
