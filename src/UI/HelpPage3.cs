/*
 * Last help page: each frame it draws a centered, semi-transparent window describing mouse and
 * keyboard controls. When A, B, Esc or left mouse is pressed, it plays the menu sound and pops
 * itself.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Melveren.UI
{
	public class HelpPage3 : UIPage
	{
		public override void Update(MainUI ui, float delta_t)
		{
			var r = UIBegin();

			// Uses the same window position, size and 180-alpha backdrop as the gamepad page, so
			// the two pages line up.
			r.WindowStartCentered(50, 600, 370, new Color(0, 0, 0, 180));
			r.WriteLineCentered("Mouse controls", Color.White, 2);
			r.WriteLine("", Color.White);
			r.WriteLineCentered("Control the active selection with the mouse cursor.", Color.White);
			r.WriteLineCentered("Rotate the camera by dragging the left button outside the", Color.White);
			r.WriteLineCentered("board. Rotate the active wall with the right mouse button.", Color.White);
			r.WriteLineCentered("Change the active button/wall with the scroll wheel or the", Color.White);
			r.WriteLineCentered("spacebar key. Make the move with the left mouse button.", Color.White);
			r.WriteLineCentered("Press esc to pause/end the game.", Color.White);

			r.WriteLine("", Color.White, 1);
			r.WriteLineCentered("Press A or left mouse to continue..", Color.White);

			r.WindowEnd();

			UIEnd();

			if (Controller.WasPressed(ControllerButton.A) ||
				Controller.WasPressed(ControllerButton.B) ||
				Controller.WasPressed(ControllerButton.KeyEsc) ||
				Controller.WasPressed(ControllerButton.MouseLeft))
			{
				m_res.sound_bank.PlayCue("MenuSelect");
				// No further page is pushed here, so the help sequence ends and the page below
				// becomes active.
				ui.PopPage();
			}
		}
	}
}
