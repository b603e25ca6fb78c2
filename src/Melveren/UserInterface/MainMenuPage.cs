/*
 * Draws the main menu each update: a logo that slides toward a shown or hidden height and, only
 * while this page is topmost, a window of buttons plus the assembly version. The buttons push
 * setup, help or credits pages or exit the game. The logo keeps updating while other pages cover
 * the menu, so it slides out and back as pages are pushed and popped.
 */
using System;
using System.Reflection;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Melveren.UI
{
    public class MainMenuPage : UIPage
    {
        string m_version;
        string Version
        {
            get
            {
                if (m_version == null)
                {
                    // version cached
                    m_version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                }
                return m_version;
            }
        }

        float m_logo_y = LogoYHidden;
        const float LogoYHidden = -500.0f;
        const float LogoYShown = -20.0f;

        public override void Update(MainUI ui, float delta_t)
        {
            UIRenderer r = UIBegin();

            // Moves the logo 9% of the remaining gap each frame, not scaled by delta_t; e.g.
            // starting at -500 toward -20, the first step gives -500 + 0.09 * 480 = -456.8.
            m_logo_y = MathHelper.Lerp(m_logo_y, IsTopmost ? LogoYShown : LogoYHidden, 0.09f);
            r.DrawIconAtCentered(m_res.tex_logo, m_logo_y,0.8f);

            if (IsTopmost)
            {
                r.WindowStartCentered(360.0f, 230, 210);
                {
                    r.WriteLineCentered("Main menu", Color.White, 2.0f);
                    if (UIButton("btn_start_game", "Start Game"))
                        ui.PushPage(new GameSetupPage());
                    if (UIButton("btn_help", "Instructions"))
                        ui.PushPage(new HelpPage());
                    if (UIButton("btn_credits", "Credits"))
                        ui.PushPage(new CreditsPage());
                    // Escape exits only while the menu is topmost, since this check sits inside
                    // the IsTopmost block.
                    if (UIButton("btn_quit_game", "Quit game") || Controller.WasPressed(ControllerButton.KeyEsc))
                        m_res.game.Exit();
                }
                r.WindowEnd();

                // render version
                r.WriteAt(new Vector2(30, 550), Version, Color.White, 0.25f);
            }

            UIEnd();
        }
    }
}
