/*
 * Drives a whole GameMain one frame at a time with RunOneFrame. It pushes pages onto main_ui, then
 * reads the top page and game_res to check the board's visibility, its piece count and the
 * selected edit piece.
 */
using System.Reflection;
using Melveren.UI;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Melveren.Tests
{
	// Runs the real game; needs a display (xvfb-run) and ALSOFT_DRIVERS=null without a sound card.
	public class GameMainTests
	{
		[Fact]
		public void StartsOnMainMenuAndAGameEndsBackThere()
		{
			using (var game = new GameMain())
			{
				game.RunOneFrame();
				Assert.IsType<MainMenuPage>(game.main_ui.TopPage);

				var start_params = new GameStartParams();
				start_params.players = 3;
				start_params.pieces_per_player = 2;
				game.main_ui.PushPage(new GamePage(start_params));
				game.RunOneFrame();
				Assert.IsType<GamePage>(game.main_ui.TopPage);
				Assert.True(game.game_res.board_vis.BoardVisible);
				// Three players with two pieces each give six pieces.
				Assert.Equal(6, game.game_res.board.pieces.Count);

				game.main_ui.PushPage(new PausePage());
				game.RunOneFrame();
				// Popping past the pause and game pages back to the main menu must also hide the
				// board.
				game.main_ui.PopUntil(typeof(MainMenuPage));
				game.RunOneFrame();
				Assert.IsType<MainMenuPage>(game.main_ui.TopPage);
				Assert.False(game.game_res.board_vis.BoardVisible);
			}
		}

		[Fact]
		public void EachWheelNotchForwardPicksThePreviousPiece()
		{
			// MonoGame keeps the wheel total that SDL reports in Mouse.ScrollY
			FieldInfo scroll_y = typeof(Mouse).GetField("ScrollY", BindingFlags.NonPublic | BindingFlags.Static);
			using (var game = new GameMain())
			{
				game.IsFixedTimeStep = false; // one update a frame
				game.RunOneFrame();
				game.main_ui.PushPage(new GamePage(new GameStartParams())); // walls 1 and 3, then Button1
				game.RunOneFrame();
				Assert.Null(game.game_res.board.active_edit_piece);

				// Adds 120, one wheel notch, to the private total that Mouse reports.
				scroll_y.SetValue(null, (int)scroll_y.GetValue(null) + 120);
				game.RunOneFrame();
				Assert.Same(GamePage.WallPieces[3], game.game_res.board.active_edit_piece);

				// After an idle frame between the notches, the second notch moves the selection
				// from wall 3 back to wall 1.
				game.RunOneFrame();
				scroll_y.SetValue(null, (int)scroll_y.GetValue(null) + 120);
				game.RunOneFrame();
				Assert.Same(GamePage.WallPieces[1], game.game_res.board.active_edit_piece);
			}
		}
	}
}
