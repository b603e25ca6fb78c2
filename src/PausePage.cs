/*
 * Shows a pause menu whose buttons resume play, open the instructions on top of it, or swap it for
 * an end-game confirmation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Melveren.UI
{
    public class PausePage : UIPage
    {
        public override void Update(MainUI ui, float delta_t)
        {
            var r = UIBegin();
            r.WindowStartCentered(200, 300, 170);
            r.WriteLineCentered("Game paused", Color.White, 2.0f);
            if(UIButton("btn_resume_game", "Resume Game") || UIBackButton())
                ui.PopPage();
            // HelpPage is pushed without popping, so the pause page stays underneath it.
            if(UIButton("btn_help", "Instructions"))
                ui.PushPage(new HelpPage());
            if(UIButton("btn_end_game", "End game"))
            {
                ui.PopPage();
                ui.PushPage(new ReallyEndPage());
            }
            r.WindowEnd();
            UIEnd();
        }
    }
}
