/*
 * Loads and builds the assets the game shares, all inside the constructor. The constructor needs a
 * ready graphics device, so it runs from GameMain.LoadContent. Textures and the font come from the
 * content pipeline, the white texture is painted in code, and the block models are boxes built to
 * one scale. Other code reads the public fields directly.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace Melveren
{
	public class Resources
	{
		public GameMain game;
		public GraphicsDeviceManager graphics;
		public Controller controller;
		public SpriteBatch ui_batch;
		public SpriteFont font_main;
		public Texture2D tex_white;
		public Texture2D tex_cursor;
		public Texture2D tex_logo;
		/// <summary>
		/// The array sizes set how many files load: WallIcon0 to WallIcon8, and Trophy0 to Trophy3.
		/// </summary>
		public Texture2D[] tex_wall_icons = new Texture2D[9];
		public Texture2D[] tex_trophies = new Texture2D[4];
		public SoundBank sound_bank;
		public Model model_tile;
		public Model model_wall;
		public Model model_wall_corner;
		public Model model_piece;
		public Model model_goal_location;
		public Model model_tile_goal_overlay;
		public Model model_env_cube;
		public StorageDevice storage_device;

		public Resources(GameMain game, GraphicsDeviceManager graphics)
		{
			this.game = game;
			this.graphics = graphics;
			var dev = graphics.GraphicsDevice;
			var content = game.Content;

			controller = new Controller();
			ui_batch = new SpriteBatch(dev);
			font_main = content.Load<SpriteFont>("Font");

			var painter = new TexturePainter(dev, 4, 4, false);
			painter.Clear(Color.White);
			tex_white = painter.Texture;
			tex_cursor = content.Load<Texture2D>("Textures/Cursor");
			tex_logo = content.Load<Texture2D>("Textures/Logo");
			for (int i = 0; i < tex_wall_icons.Length; i++)
				tex_wall_icons[i] = content.Load<Texture2D>("Textures/WallIcon" + i);
			for (int i = 0; i < tex_trophies.Length; i++)
				tex_trophies[i] = content.Load<Texture2D>("Textures/Trophy" + i);

			// With the root directory set in GameMain, this reads from Content/Sounds.
			sound_bank = new SoundBank(content.RootDirectory + "/Sounds");

			// one tile is 100 units; tiles, buttons and walls stand on the tile tops
			model_tile = BoxModel.Create(dev, new Vector3(-47, 0, -47), new Vector3(47, 25, 47), new Color(150, 150, 140), false);
			// Walls run a full tile edge, 100 long and 10 thick, rising from the tile top at 25 to
			// 85. Corner posts are 16 wide and reach 95, so they stand above the walls.
			model_wall = BoxModel.Create(dev, new Vector3(-5, 25, -50), new Vector3(5, 85, 50), new Color(150, 95, 50), false);
			model_wall_corner = BoxModel.Create(dev, new Vector3(-8, 25, -8), new Vector3(8, 95, 8), new Color(110, 65, 30), false);
			model_piece = BoxModel.Create(dev, new Vector3(-30, 25, -30), new Vector3(30, 60, 30), Color.White, false);
			model_goal_location = BoxModel.Create(dev, new Vector3(-300, -30, -10), new Vector3(300, 30, 10), Color.White, false);
			// Tiles are 94 wide, which leaves 6-unit gaps between them. This overlay is 100 wide
			// and 27 tall, so it covers the gaps and shows just above a tile top.
			model_tile_goal_overlay = BoxModel.Create(dev, new Vector3(-50, 0, -50), new Vector3(50, 27, 50), Color.White, false);
			model_env_cube = BoxModel.Create(dev, new Vector3(-50, -50, -50), new Vector3(50, 50, 50), new Color(40, 50, 80), true);

			storage_device = new StorageDevice(Environment.GetFolderPath(
				Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create));
		}
	}
}
