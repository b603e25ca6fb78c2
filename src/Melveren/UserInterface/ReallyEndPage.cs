/*
 * Asks the player to confirm ending the game. No or the back input pops just this page, while Yes
 * calls PopUntil with the MainMenuPage type.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Melveren.UI
{
    public class ReallyEndPage : UIPage
    {
        public override void Update(MainUI ui, float delta_t)
        {
            UIRenderer r = UIBegin();

            r.WindowStartCentered( 200, 350, 140);
            {
                r.WriteLineCentered("Really end game?", Color.White, 2.0f);
                // The back input shares the No path, so backing out never ends the game.
                if(UIButton("btn_no", "No") || UIBackButton())
                    ui.PopPage();
                if (UIButton("btn_yes", "Yes"))
                    ui.PopUntil(typeof(MainMenuPage));
            }
            r.WindowEnd();

            UIEnd();
        }
    }
}
