/*
 * Records immediate-mode UI drawing as a list of draw events during a frame, then replays them
 * into the shared UI sprite batch in Render. Begin resets to one full 800×600 window and drops
 * earlier events. WindowStart saves the current window, opens a child placed relative to its
 * parent and queues the child's background rectangle; WindowEnd returns to the parent. Each window
 * carries a pen position that WriteLine and the centered line calls move down. The At methods
 * place content at a given position and leave the pen where it is. Text is replayed with a drop
 * shadow.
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
    public class UIRenderer
    {
        /// <summary>
        /// The default window background, made translucent by its alpha of 50 out of 255.
        /// </summary>
        static Color DefaultWindowColor = new Color(0, 0, 80, 50);
        /// <summary>
        /// Multiplied into the caller's scale only by WriteLine and WriteLineCentered. WriteAt and
        /// the icon methods use the scale unchanged.
        /// </summary>
        const float FontScale = 0.6f;

        enum DrawEventType
        {
            None, FillRect, DrawText, DrawTexture
        }

        /// <summary>
        /// area_min and area_max are absolute layout coordinates. write_pos is the pen, relative to
        /// area_min.
        /// </summary>
        struct Window
        {
            public Vector2 area_min;
            public Vector2 area_max;
            public Vector2 write_pos;
            public float Width { get { return area_max.X - area_min.X; } }
            public float Height { get { return area_max.Y - area_min.Y; } }
            public void Reset(Vector2 start_pt, Vector2 end_pt)
            {
                area_min = start_pt;
                area_max = end_pt;
                // Leaves a one-unit left margin and puts the pen at the top.
                write_pos = new Vector2(1, 0.0f); // "margin"
            }
        }

        /// <summary>
        /// Only the fields that match type are set. The caller assigns scale after the Init method,
        /// and FillRect events ignore it.
        /// </summary>
        struct DrawEvent
        {
            public DrawEventType type;

            public Color color;
            public Rectangle fill_rect;

            public string draw_text;
            public Vector2 pos;
            public float scale;

            public Texture2D draw_texture;

            public void InitFillRect(Vector2 start_pt, Vector2 end_pt, Color col)
            {
                type = DrawEventType.FillRect;
                color = col;
                // The corners are truncated to integers. For example, (10.7, 20) to (110.2, 70)
                // gives x 10, y 20, width 99, height 50.
                fill_rect = new Rectangle(
                    (int)start_pt.X, (int)start_pt.Y,
                    (int)(end_pt.X - start_pt.X), (int)(end_pt.Y - start_pt.Y)
                    );
            }

            public void InitDrawText(string txt, Vector2 _pos, Color col)
            {
                type = DrawEventType.DrawText;
                color = col;
                draw_text = txt;
                pos = _pos;
            }
            public void InitDrawTexture(Texture2D texture, Vector2 _pos)
            {
                type = DrawEventType.DrawTexture;
                draw_texture = texture;
                pos = _pos;
            }
        }

        #region members
        Resources m_res;

        Window m_window;
        /// <summary>
        /// Window is a struct, so pushing stores a copy. After WindowEnd the parent's pen is
        /// exactly where it was before the child opened, however much the child wrote.
        /// </summary>
        Stack<Window> m_window_stack = new Stack<Window>();

        List<DrawEvent> m_draw_events = new List<DrawEvent>();
        #endregion

        #region methods
        public UIRenderer(Resources res)
        {
            m_res = res;
        }

        public void Begin()
        {
            // The window size matches the layout size that MainUI scales to the viewport.
            m_window.Reset(new Vector2(0.0f, 0.0f), new Vector2(800.0f, 600.0f));
            m_window_stack.Clear();
            m_draw_events.Clear();
        }
        /// <summary>
        /// Does nothing. Recorded events remain until the next Begin, so Render can run after this
        /// call.
        /// </summary>
        public void End()
        {
        }

        public void WindowStart(Vector2 start_pt, Vector2 end_pt)
        {
            WindowStart(start_pt, end_pt, DefaultWindowColor);
        }
        public void WindowStart(Vector2 start_pt, Vector2 end_pt, Color fill_color)
        {
            m_window_stack.Push(m_window);

            // render a rectangle as a fake window
            Vector2 g_start_pt = m_window.area_min + start_pt;
            Vector2 g_end_pt = m_window.area_min + end_pt;
            m_window.Reset(g_start_pt, g_end_pt);

            DrawEvent ev;
            ev = new DrawEvent();
            ev.InitFillRect(g_start_pt, g_end_pt, fill_color);
            m_draw_events.Add(ev);
        }
        public void WindowStartCentered(float y, float width, float height)
        {
            WindowStartCentered(y, width, height, DefaultWindowColor);
        }
        public void WindowStartCentered(float y, float width, float height, Color fill_color)
        {
            // Centers horizontally in the current window, with y relative to it. For example,
            // width 300 in an 800-wide window gives x = 250.
            float x = (m_window.Width - width) / 2.0f;
            WindowStart(new Vector2(x, y), new Vector2(x + width, y + height), fill_color);
        }
        public void WindowEnd()
        {
            // Must pair with a WindowStart; popping an empty stack throws.
            m_window = m_window_stack.Pop();
        }

        /// <summary>
        /// pos is relative to the window. The pen does not move, and FontScale is not applied.
        /// </summary>
        public void WriteAt(Vector2 pos, string txt, Color col, float scale)
        {
            DrawEvent ev;
            ev = new DrawEvent();
            ev.InitDrawText(txt, m_window.area_min + pos, col);
            ev.scale = scale;
            m_draw_events.Add(ev);
        }
        public void WriteLine(string txt, Color col)
        {
            this.WriteLine(txt, col, 1.0f);
        }
        public void WriteLine(string txt, Color col, float scale)
        {
            scale *= FontScale;

            Vector2 size = m_res.font_main.MeasureString(txt) * scale;
            DrawEvent ev;
            ev = new DrawEvent();
            ev.InitDrawText(txt, m_window.area_min + m_window.write_pos, col);
            ev.scale = scale;
            m_draw_events.Add(ev);
            // Advances by the larger of the line spacing and the measured height, so multi-line
            // text does not overlap the next line. At scale 1 the effective scale is 0.6, so a
            // LineSpacing of 40 gives 24 unless the text measures taller.
            m_window.write_pos.Y += Math.Max(
                m_res.font_main.LineSpacing * scale, size.Y);
        }

        // draw and move "pen" down
        public Rectangle WriteLineCentered(string txt, Color col)
        {
            return this.WriteLineCentered(txt, col, 1.0f);
        }
        /// <summary>
        /// Centers within the window width and adds the pen's x. For example, a 400-wide window and
        /// 100-wide text give an x offset of 1 + 150 = 151. The returned bounds are in absolute
        /// layout coordinates.
        /// </summary>
        public Rectangle WriteLineCentered(string txt, Color col, float scale)
        {
            scale *= FontScale;

            Vector2 size = m_res.font_main.MeasureString(txt) * scale;
            Vector2 pos = m_window.area_min + this.m_window.write_pos + new Vector2((m_window.Width - size.X) / 2.0f, 0.0f);

            DrawEvent ev;
            ev = new DrawEvent();
            ev.InitDrawText(txt, pos, col);
            ev.scale = scale;
            m_draw_events.Add(ev);
            m_window.write_pos.Y += Math.Max(
                m_res.font_main.LineSpacing * scale, size.Y);

            return new Rectangle((int)pos.X, (int)pos.Y, (int)size.X, (int)size.Y);
        }

        /// <summary>
        /// The line height is LineSpacing * scale. The icon is centered vertically within that
        /// line, and the text starts right after the icon at pos's y. The returned rectangle spans
        /// icon width plus text width by one line height. The pen does not move.
        /// </summary>
        public Rectangle DrawIconAndTextAt(Vector2 pos, Texture2D texture, string txt, Color col, float scale)
        {
            float height = m_res.font_main.LineSpacing * scale;
            pos += m_window.area_min;
            int x = (int)pos.X, y = (int)pos.Y;

            float w = (texture.Width * scale), h = (texture.Height * scale);
            DrawEvent ev;
            ev = new DrawEvent();
            // With a line height of 30 and an icon height of 20, the icon is drawn 5 units below
            // pos.
            ev.InitDrawTexture(texture, pos + new Vector2(0.0f, (height - h) * 0.5f));
            ev.scale = scale;
            m_draw_events.Add(ev);
            pos.X += w;

            ev = new DrawEvent();
            ev.InitDrawText(txt, pos, col);
            ev.scale = scale;
            m_draw_events.Add(ev);
            Vector2 size = m_res.font_main.MeasureString(txt) * scale;

            return new Rectangle(x, y, (int)(w + size.X), (int)height);
        }

        // center and move "pen" down
        public Rectangle DrawIconAndTextCentered(Texture2D texture, string txt, Color col, float scale)
        {
            float width = (texture.Width + m_res.font_main.MeasureString(txt).X) * scale;
            // px is relative to the window; DrawIconAndTextAt adds area_min.
            float px = m_window.write_pos.X + (m_window.Width - width) / 2.0f;
            float py = m_window.write_pos.Y;

            Rectangle result = this.DrawIconAndTextAt(new Vector2(px, py), texture, txt, col, scale);

            // Advances by line height only, without the measured-height check that WriteLine uses.
            m_window.write_pos.Y += m_res.font_main.LineSpacing * scale;

            return result;
        }
        /// <summary>
        /// y is measured from the window top rather than the pen, and the pen does not move.
        /// </summary>
        public void DrawIconAtCentered(Texture2D texture, float y, float scale)
        {
            float width = texture.Width * scale;
            float px = m_window.write_pos.X + (m_window.Width - width) / 2.0f;
            Vector2 pos = new Vector2(px, y);

            DrawEvent ev;
            ev = new DrawEvent();
            ev.InitDrawTexture(texture, m_window.area_min + pos);
            ev.scale = scale;
            m_draw_events.Add(ev);
        }

        // called by others
        public void Render()
        {
            SpriteBatch batch = m_res.ui_batch;
            Vector2 shadow_offset = new Vector2(2, 2);

            for (int i = 0; i < m_draw_events.Count; i++)
            {
                DrawEvent ev = m_draw_events[i];

                switch (ev.type)
                {
                    case DrawEventType.None: break;
                    case DrawEventType.FillRect: batch.Draw(m_res.tex_white, ev.fill_rect, ev.color); break;
                    case DrawEventType.DrawText:
                        // Draws two black copies offset by (-2,-2) and (+2,+2) with the text's
                        // alpha, then the colored text over them.
                        batch.DrawString(m_res.font_main, ev.draw_text, ev.pos - shadow_offset,
                            new Color(0, 0, 0, (int)ev.color.A), 0.0f, Vector2.Zero, ev.scale, SpriteEffects.None, 0.0f);
                        batch.DrawString(m_res.font_main, ev.draw_text, ev.pos + shadow_offset,
                            new Color(0, 0, 0, (int)ev.color.A), 0.0f, Vector2.Zero, ev.scale, SpriteEffects.None, 0.0f);
                        batch.DrawString(m_res.font_main, ev.draw_text, ev.pos, ev.color,
                            0.0f, Vector2.Zero, ev.scale, SpriteEffects.None, 0.0f);
                        break;
                    // The destination size is the texture size times scale, truncated to integers.
                    case DrawEventType.DrawTexture: batch.Draw(ev.draw_texture,
                        new Rectangle((int)ev.pos.X, (int)ev.pos.Y,
                            (int)(ev.draw_texture.Width * ev.scale), (int)(ev.draw_texture.Height * ev.scale)),
                            Color.White);
                        break;
                    default: break;
                }
            }
        }
        #endregion
    }
}
