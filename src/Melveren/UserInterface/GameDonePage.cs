/*
 * Shows a centered "Game finished!" window each update, between UIBegin and UIEnd, whose single
 * button calls PopUntil with the MainMenuPage type to return to the menu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Melveren.UI
{
    public class GameDonePage : UIPage
    {
        public override void Update(MainUI ui, float delta_t)
        {
            UIRenderer r = UIBegin();

            r.WindowStartCentered( 200, 300, 110);
            {
                r.WriteLineCentered("Game finished!", Color.White, 2.0f);
                if (UIButton("btn_end_game", "End game"))
                    ui.PopUntil(typeof(MainMenuPage));
            }
            r.WindowEnd();

            UIEnd();
        }
    }
}
