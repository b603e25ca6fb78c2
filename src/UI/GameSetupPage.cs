/*
 * A setup page whose start settings are loaded from storage in Init and edited in place by the
 * widgets on each update. The window is drawn only while this page is topmost, but UIBegin and
 * UIEnd run every frame. Starting saves the settings, then pushes a GamePage built from them.
 */
using Microsoft.Xna.Framework;

namespace Melveren.UI
{
	public class GameSetupPage : UIPage
	{
		private GameStartParams m_start_params = new GameStartParams();

		public override void Init()
		{
			m_start_params.TryLoad(m_res.storage_device);
		}

		public override void Update(MainUI ui, float delta_t)
		{
			var r = UIBegin();

			if (IsTopmost)
			{
				r.WindowStartCentered(115, 320, 370);
				r.WriteLineCentered("Game setup", Color.White, 2.0f);
				UIBoolean("bool_computer_ai", "Computer opponent", ref m_start_params.has_computer_ai);
				UINumber("num_players", "Players", 2, 4, ref m_start_params.players);
				UINumber("num_pieces", "Buttons per player", 1, 4, ref m_start_params.pieces_per_player);
				// Each wall-count slot uses the matching icon and id, so piece_counts may hold at
				// most nine entries.
				for (int i = 0; i < m_start_params.piece_counts.Length; i++)
					UIIconNumber(PieceCountIds[i], m_res.tex_wall_icons[i], 0, 10, ref m_start_params.piece_counts[i]);
				if (UIButton("btn_start_game", "Start game"))
				{
					m_start_params.Save(m_res.storage_device);
					ui.PushPage(new GamePage(m_start_params));
				}
				if (UIButton("btn_back", "Back") || UIBackButton())
					ui.PopPage();
				r.WindowEnd();
			}

			UIEnd();
		}

		private static string[] PieceCountIds = new string[]
		{
			"num_piece_0", "num_piece_1", "num_piece_2",
			"num_piece_3", "num_piece_4", "num_piece_5",
			"num_piece_6", "num_piece_7", "num_piece_8",
		};
	}
}
