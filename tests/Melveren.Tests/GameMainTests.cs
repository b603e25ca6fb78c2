using Melveren.UI;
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
				Assert.Equal(6, game.game_res.board.pieces.Count);

				game.main_ui.PushPage(new PausePage());
				game.RunOneFrame();
				game.main_ui.PopUntil(typeof(MainMenuPage));
				game.RunOneFrame();
				Assert.IsType<MainMenuPage>(game.main_ui.TopPage);
				Assert.False(game.game_res.board_vis.BoardVisible);
			}
		}
	}
}
