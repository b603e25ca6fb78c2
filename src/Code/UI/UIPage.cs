using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Melveren.UI {
	public abstract class UIPage {

		// AKA protected resources, only accesessable by derived classes
		protected Resources m_res;
		protected GameResources m_game_res;

		// The Renderer object for rendering text and stuff
		private UIRenderer m_renderer;

		// Boolean that tells if the page is allowed to receive user input, false when some other page is above this
		private bool m_is_topmost;

		// Dumb UI stuff
		private string m_ui_active_item;
		private string m_ui_last_item;

		// Controller issued events, based on what the user is pressing right now
		private bool m_ui_ctrl_move_up;
		private bool m_ui_ctrl_move_down;
		private bool m_ui_ctrl_move_left;
		private bool m_ui_ctrl_move_right;
		private bool m_ui_ctrl_select;

		// Shortcut to the controller held by the resources
		protected Controller Controller {
			get { return m_res.controller; }
		}

		public virtual bool IsTopmost {
			get { return m_is_topmost; }
			set { m_is_topmost = value; }
		}

		// Called on creation by MainUI
		public virtual void InitResources(Resources res, GameResources game_res) {
			m_res = res;
			m_game_res = game_res;

			m_renderer = new UIRenderer(m_res);
		}

		// Gets called when the game is inited
		public virtual void Init() {
		}

		// Gets called when the game is deinited - shouldn't do anything after that
		public virtual void Deinit() {
		}

		// Callback function for when the page is created
		public virtual void Created() {
		}

		// Callback function for when the page is shown
		public virtual void Show() {
		}

		// Callback function for when the page is hidden
		public virtual void Hide() {
		}

		// MainUI calls this for every page, don't forget to call Base.Render()
		public virtual void Render() {
			m_renderer.Render();
		}

		// Called for every topmost UI page, render any UI with the UI* commands below
		public abstract void Update(MainUI ui, float delta_t);

		// Called once before rendering UI - sets up keycodes for usage in the functions below
		public virtual UIRenderer UIBegin() {
			m_renderer.Begin();

			m_ui_ctrl_move_up = Controller.WasPressed(ControllerButton.PadUp) || Controller.WasPressed(ControllerButton.LeftStickUp);
			m_ui_ctrl_move_down = Controller.WasPressed(ControllerButton.PadDown) || Controller.WasPressed(ControllerButton.LeftStickDown);
			m_ui_ctrl_move_left = Controller.WasPressed(ControllerButton.PadLeft) || Controller.WasPressed(ControllerButton.LeftStickLeft);
			m_ui_ctrl_move_right = Controller.WasPressed(ControllerButton.PadRight) || Controller.WasPressed(ControllerButton.LeftStickRight);
			m_ui_ctrl_select = Controller.WasPressed(ControllerButton.A) || Controller.WasPressed(ControllerButton.MouseLeft);

			if (!IsTopmost) {
				m_ui_ctrl_move_up = false;
				m_ui_ctrl_move_down = false;
				m_ui_ctrl_move_left = false;
				m_ui_ctrl_move_right = false;
				m_ui_ctrl_select = false;
			}

			return m_renderer;
		}

		// Returns true if got pressed
		public virtual bool UIButton(string id, string text) {
			// Auto hook
			if (m_ui_active_item == null) {
				m_ui_active_item = id;
			}

			bool got_pressed = false;

			// Check for press
			if (m_ui_active_item == id) {
				if (m_ui_ctrl_move_down) {
					m_ui_active_item = null;
					m_res.sound_bank.PlayCue("MenuSelect");
				}
				else if (m_ui_ctrl_move_up) {
					m_ui_active_item = m_ui_last_item;
					m_res.sound_bank.PlayCue("MenuSelect");
				}
				else {
					got_pressed = m_ui_ctrl_select;
					if (got_pressed) {
						m_res.sound_bank.PlayCue("MenuSelect");
					}
				}

				UIClearKeys();
			}

			Color color = m_ui_active_item == id ? Color.White : new Color(0x77, 0x77, 0x77);
			Rectangle rect = m_renderer.WriteLineCentered(text, color);
			
			if (MouseInRect(ref rect) && IsTopmost) {
				m_ui_active_item = id;
			}

			m_ui_last_item = id;

			return got_pressed;
		}

		// Boolean values editing
		public virtual void UIBoolean(string id, string text, ref bool value) {
			// Auto hook
			if (m_ui_active_item == null) {
				m_ui_active_item = id;
			}

			bool toggle = false;

			// Check for press
			if (m_ui_active_item == id) {
				if (m_ui_ctrl_move_down) {
					m_ui_active_item = null;
					m_res.sound_bank.PlayCue("MenuSelect");
				}
				else if (m_ui_ctrl_move_up) {
					m_ui_active_item = m_ui_last_item;
					m_res.sound_bank.PlayCue("MenuSelect");
				}
				else {
					if (m_ui_ctrl_move_left || Controller.WasPressed(ControllerButton.MouseRight) || m_ui_ctrl_select || m_ui_ctrl_move_right) {
						toggle = true;
					}
				}

				UIClearKeys();
			}

			if (toggle) {
				value = !value;
				m_res.sound_bank.PlayCue("MenuSelect");
			}

			Color color = m_ui_active_item == id ? Color.White : new Color(0x77, 0x77, 0x77);
			string append = value ? ": Yes" : ": No";
			Rectangle rect = m_renderer.WriteLineCentered(text + append, color);

			if (MouseInRect(ref rect) && IsTopmost) {
				m_ui_active_item = id;
			}

			m_ui_last_item = id;
		}

		public virtual void UINumber(string id, string text, int min, int max, ref int value) {
			// Auto hook
			if (m_ui_active_item == null) {
				m_ui_active_item = id;
			}

			int add = 0;

			// Check for press
			if (m_ui_active_item == id) {
				if (m_ui_ctrl_move_down) {
					m_ui_active_item = null;
					m_res.sound_bank.PlayCue("MenuSelect");
				}
				else if (m_ui_ctrl_move_up) {
					m_ui_active_item = m_ui_last_item;
					m_res.sound_bank.PlayCue("MenuSelect");
				}
				else {
					if (m_ui_ctrl_move_left || Controller.WasPressed(ControllerButton.MouseRight)) {
						add = -1;
					}
					if (m_ui_ctrl_select || m_ui_ctrl_move_right) {
						add = 1;
					}
				}

				UIClearKeys();
			}

			value = MathUtil.WrapRange(value + add, min, max + 1);

			if (add != 0) {
				m_res.sound_bank.PlayCue("MenuSelect");
			}

			Color color = m_ui_active_item == id ? Color.White : new Color(0x77, 0x77, 0x77);
			Rectangle rect = m_renderer.WriteLineCentered(text + ": " + value, color);

			if (MouseInRect(ref rect) && IsTopmost) {
				m_ui_active_item = id;
			}

			m_ui_last_item = id;
		}

		public virtual void UIIconNumber(string id, Texture2D texture, int min, int max, ref int value) {
			// Auto hook
			if (m_ui_active_item == null) {
				m_ui_active_item = id;
			}

			int add = 0;

			// Check for press
			if (m_ui_active_item == id) {
				if (m_ui_ctrl_move_down) {
					m_ui_active_item = null;
					m_res.sound_bank.PlayCue("MenuSelect");
				}
				else if (m_ui_ctrl_move_up) {
					m_ui_active_item = m_ui_last_item;
					m_res.sound_bank.PlayCue("MenuSelect");
				}
				else {
					if (m_ui_ctrl_move_left || Controller.WasPressed(ControllerButton.MouseRight)) {
						add = -1;
					}
					if (m_ui_ctrl_select || m_ui_ctrl_move_right) {
						add = 1;
					}
				}

				UIClearKeys();
			}

			value = MathUtil.WrapRange(value + add, min, max + 1);

			if (add != 0) {
				m_res.sound_bank.PlayCue("MenuSelect");
			}

			Color color = m_ui_active_item == id ? Color.White : new Color(0x77, 0x77, 0x77);
			Rectangle rect = m_renderer.DrawIconAndTextCentered(texture, " " + value, color, 0.6f);

			if (MouseInRect(ref rect) && IsTopmost) {
				m_ui_active_item = id;
			}

			m_ui_last_item = id;
		}

		public virtual bool UIBackButton() {
			bool result = Controller.WasPressed(ControllerButton.B) || Controller.WasPressed(ControllerButton.KeyEsc);
			if (result && IsTopmost) {
				m_res.sound_bank.PlayCue("MenuSelect");
				return true;
			}

			return false;
		}

		// Called once after rendering UI - ends the renderer
		public virtual void UIEnd() {
			m_renderer.End();
		}

		// Helper to get rid of the false input notifications that would occur if we didn't clear the event cache
		// between every UI ran on the same Render - page
		private void UIClearKeys() {
			m_ui_ctrl_move_up = false;
			m_ui_ctrl_move_down = false;
			m_ui_ctrl_move_left = false;
			m_ui_ctrl_move_right = false;
			m_ui_ctrl_select = false;
		}

		// Helper to see if the current mouse cursor is inside the given rectangle
		private bool MouseInRect(ref Rectangle rect) {
			Vector2 mouse_pos = m_res.controller.MousePos;

			return rect.Contains((int) mouse_pos.X, (int) mouse_pos.Y);
		}
	}
}
