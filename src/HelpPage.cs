/*
 * Draws a screen of game instructions on every update and, once a confirm, cancel or click input
 * arrives, plays a menu sound and swaps itself for HelpPage2 on the UI page stack. The window is
 * laid out anew each frame between UIBegin and UIEnd, and input is read only after UIEnd.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Melveren.UI
{
    public class HelpPage : UIPage
    {
        public override void Update(MainUI ui, float delta_t)
        {
            var r = UIBegin();

            // A black fill with alpha 180 of 255 leaves whatever is drawn behind the window partly
            // visible.
            r.WindowStartCentered(50, 600, 520, new Color(0, 0, 0, 180));
            r.WriteLineCentered("Instructions", Color.White, 2.0f);
            // Empty lines act as vertical spacing between the text blocks.
            r.WriteLine("", Color.White);
            r.WriteLineCentered("The objective is to get your buttons across the board.", Color.White);
            r.WriteLineCentered("It doesn't matter to which block on the opposite side", Color.White);
            r.WriteLineCentered("you get them. To do this, each move you can either:", Color.White);
            r.WriteLineCentered("A) Move a piece\nB) Place a wall", Color.White);
            r.WriteLine("", Color.White, 1.0f);
            r.WriteLineCentered("You can only place walls so that they do not overlap", Color.White);
            r.WriteLineCentered("with existing walls and also they must not block any", Color.White);
            r.WriteLineCentered("player button on the board to reach their goal (that", Color.White);
            r.WriteLineCentered("is, it must still be possible for every button to", Color.White);
            r.WriteLineCentered("reach at least one of the tiles on the opposite side).", Color.White);
            r.WriteLine("", Color.White, 1.0f);
            r.WriteLineCentered("Press A or left mouse to continue..", Color.White);
            r.WindowEnd();

            UIEnd();

            if(Controller.WasPressed(ControllerButton.A) || Controller.WasPressed(ControllerButton.B) ||
                Controller.WasPressed(ControllerButton.KeyEsc) || Controller.WasPressed(ControllerButton.MouseLeft))
            {
                m_res.sound_bank.PlayCue("MenuSelect");
                // Popping before pushing replaces this page, so HelpPage2 takes its place and the
                // pages beneath are kept.
                ui.PopPage();
                ui.PushPage(new HelpPage2());
            }
        }
    }
}
