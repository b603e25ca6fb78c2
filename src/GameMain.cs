/*
 * Runs the game loop in an 800x600 window. Content loading builds Resources, then GameResources,
 * then MainUI, each taking the one before, so that order must hold. Each frame steps input, then
 * the UI, then the board view by elapsed seconds. Drawing puts the board first so the UI lands on
 * top.
 */
using Microsoft.Xna.Framework;
using Melveren.UI;

namespace Melveren
{
	public class GameMain : Game
	{
		GraphicsDeviceManager m_graphics;

		public Resources res;
		public GameResources game_res;
		public MainUI main_ui;

		public GameMain()
		{
			m_graphics = new GraphicsDeviceManager(this);
			m_graphics.PreferredBackBufferWidth = 800;
			m_graphics.PreferredBackBufferHeight = 600;
			Content.RootDirectory = "Content";
		}

		protected override void LoadContent()
		{
			res = new Resources(this, m_graphics);
			game_res = new GameResources(res);
			main_ui = new MainUI(res, game_res);
		}

		protected override void UnloadContent()
		{
			main_ui.Deinit();
		}

		protected override void Update(GameTime gameTime)
		{
			float delta_t = (float)gameTime.ElapsedGameTime.TotalSeconds;

			// The focus flag is set before the controller polls, so this frame's poll sees it.
			res.controller.WindowActive = IsActive;
			res.controller.Update();
			main_ui.Update(delta_t);
			game_res.board_vis.Update(delta_t);

			base.Update(gameTime);
		}

		protected override void Draw(GameTime gameTime)
		{
			GraphicsDevice.Clear(Color.Black);
			game_res.board_vis.Render(m_graphics);
			main_ui.Render();

			base.Draw(gameTime);
		}
	}
}
