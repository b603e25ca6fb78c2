/*
 * Keeps a stack of UI pages with the last one on top. Push and pop requests are only recorded,
 * then applied at the start of the next Update, with at most one pending pop and one pending push.
 * The pop runs before the push, so a pop and a push in the same frame replace pages. Every page is
 * updated and rendered each frame from bottom to top, hidden ones included. Render draws them all
 * in one sprite batch scaled from an 800×600 layout to the viewport, with the mouse cursor on top.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Melveren.UI
{
    public class MainUI
    {
        Resources m_res;
        GameResources m_game_res;

        public UIPage TopPage { get
        {
            return m_pages.Count <= 0 ?
                null: m_pages[m_pages.Count-1];
        }
        }
        List<UIPage> m_pages = new List<UIPage>();

        public MainUI(Resources res, GameResources game_res)
        {
            m_res = res;
            m_game_res = game_res;
            // The menu page is only queued here; it becomes TopPage on the first Update.
            PushPage(new MainMenuPage());
        }

        /// <summary>
        /// Deinitializes pages from the top down and never calls Hide.
        /// </summary>
        public void Deinit()
        {
            while (m_pages.Count > 0)
            {
                TopPage.Deinit();
                m_pages.RemoveAt(m_pages.Count-1);
            }
        }

        UIPage m_page_to_pop_until;
        UIPage m_page_to_push;

        public void Update(float delta_t)
        {
            if (m_page_to_pop_until != null) // popping
            {
                // show the next top-page after this one
                // throw until correct page has been shown
                bool first=true;
                int total=0;
                // Only the first page removed, the visible one, gets Hide; every removed page gets
                // Deinit. If the target is not on the stack, the whole stack empties and the
                // second check below throws.
                while (m_pages.Count > 0 && !ReferenceEquals(TopPage,m_page_to_pop_until))
                {
                    if (first) TopPage.Hide();
                    TopPage.Deinit();
                    m_pages.RemoveAt(m_pages.Count - 1);
                    total++;
                    first = false;
                }

                // Throws when the target was already on top, for example after PopUntil(TopPage).
                if (total <= 0)
                    throw new Exception("No pages popped!");
                if (m_pages.Count <= 0)
                    throw new Exception("Wanted page not found while poping the stack!");
                TopPage.IsTopmost = true;
                TopPage.Show();

                m_page_to_pop_until = null;
            }
            if (m_page_to_push != null) // pushing
            {
                if (TopPage != null)
                {
                    TopPage.IsTopmost = false;
                    TopPage.Hide();
                }

                m_pages.Add(m_page_to_push);
                // Resources are handed over before Init runs.
                TopPage.InitResources(m_res, m_game_res);
                TopPage.Init();
                TopPage.IsTopmost = true;
                TopPage.Show();

                m_page_to_push = null;
            }

            // update all the pages
            for (int i = 0; i < m_pages.Count; i++)
            {
                m_pages[i].Update(this, delta_t);
            }
        }

        public void Render()
        {
            Viewport viewport = m_res.graphics.GraphicsDevice.Viewport;
            // A 1280×720 viewport gives scales of 1.6 and 1.2. The mouse scale is the inverse,
            // 0.625 and about 0.833, mapping window pixels back to layout units.
            float scale_x = viewport.Width / 800.0f;
            float scale_y = viewport.Height / 600.0f;
            var transform = Matrix.CreateScale(scale_x,scale_y, 1.0f);

            m_res.controller.MousePosScale = new Vector2(1.0f/scale_x,1.0f/scale_y);

            // Immediate sorting draws in call order, so later pages appear above earlier ones.
            m_res.ui_batch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState, transform);
            {
                for (int i = 0; i < m_pages.Count; i++)
                {
                    m_pages[i].Render();
                }

                // mouse cursor
                if (!m_res.controller.MouseDragMode)
                    m_res.ui_batch.Draw(m_res.tex_cursor, m_res.controller.MousePos, null, Color.White, 0.0f,
                        new Vector2(5, 4), 0.3f, SpriteEffects.None, 0.0f);
            }
            m_res.ui_batch.End();
        }

        public void PushPage(UIPage page)
        {
            if (page == null)
                throw new ArgumentNullException();
            // Overwrites any push already queued in the same frame.
            m_page_to_push = page;
        }

        public void PopPage()
        {
            // Needs at least two pages on the stack; it targets the page just below the top.
            m_page_to_pop_until = m_pages[m_pages.Count-2];
        }
        public void PopUntil(UIPage page)
        {
            m_page_to_pop_until = page;
        }
        /// <summary>
        /// Targets the topmost page whose type is type or derives from it. If that is the top page
        /// itself, the next Update throws.
        /// </summary>
        public void PopUntil(Type type)
        {
            for (int i = m_pages.Count - 1; i >= 0; i--)
            {
                if (type.IsAssignableFrom(m_pages[i].GetType()))
                {
                    m_page_to_pop_until = m_pages[i];
                    return;
                }
            }
            throw new Exception("Would pop entire page stack!");
        }
    }
}
