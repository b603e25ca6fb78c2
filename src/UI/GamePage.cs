/*
 * Runs one match of the board game: Init sets up the board, one inventory per player and an
 * optional computer opponent, then starts the first turn. While the page is topmost, each Update
 * either polls the AI (when an AI exists and player index 1 is active) or reads mouse, stick and
 * button input to aim, rotate and choose a piece, and MakeMove commits it. A successful move goes
 * through NextTurn, which saves undo state, records finishing order and hands control to the next
 * unfinished player or flags the end of the game. The board's active_edit_piece,
 * active_player_piece and destination list are shared state, set by MoveActiveToValidPiece and
 * cleared by NextTurn and UpdateAI.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Melveren.UI
{
	public class GamePage : UIPage
	{
		/// <summary>
		/// The banner is shown for 1.5 s: opacity ramps up while the countdown is above 1.2 and
		/// ramps down below 0.3, e.g. a countdown of 1.35 gives (1.5-1.35)/0.3 = 0.5, alpha 127.
		/// </summary>
		private const float ShowActivePlayerTime = 1.5f;
		private const float ShowActivePlayerFadeInTime = 0.3f;
		private const float ShowActivePlayerFadeOutTime = 0.3f;

		private GameStartParams m_start_params;
		private PlayerInventory[] m_players;
		/// <summary>
		/// Index into m_players; when m_ai is non-null, index 1 is the seat driven by the AI.
		/// </summary>
		private int m_active_player;

		private GameAI m_ai;

		/// <summary>
		/// AllDone has no case in UpdateAI's switch, so once reached the AI is never started again.
		/// </summary>
		private AITurnState m_ai_state = AITurnState.None;
		/// <summary>
		/// Seconds left before a held stick moves the cursor again; reset to 0 on release, so a
		/// fresh push moves immediately.
		/// </summary>
		private float m_move_pause;

		/// <summary>
		/// Number of players finished so far; each finisher gets the current value as
		/// FinishPosition, which UpdateUI uses to pick the trophy texture.
		/// </summary>
		private int m_finished_count;
		private bool m_game_complete;

		private float m_show_active_player_countdown;

		private PlayerInventory ActivePlayer { get { return m_players[m_active_player]; } }

		public GamePage(GameStartParams start_params)
		{
			m_start_params = start_params;
		}

		/// <summary>
		/// The board must be initialised before the AI is built on it, and InitTurn runs last
		/// because it reads ActivePlayer and looks up pieces on the board.
		/// </summary>
		public override void Init()
		{
			int players = m_start_params.players;
			int targets = m_start_params.pieces_per_player;

			m_finished_count = 0;
			m_game_complete = false;

			m_game_res.board.Init(players, targets);
			m_game_res.board_vis.BoardVisible = true;

			m_active_player = 0;

			m_players = new PlayerInventory[players];
			for (int p = 0; p < m_players.Length; p++)
			{
				m_players[p] = new PlayerInventory((PlayerIndex)p, m_start_params);
			}

			if (m_start_params.has_computer_ai)
			{
				m_ai = new GameAI(m_game_res.board);
			}
			else
			{
				m_ai = null;
			}

			InitTurn();
		}

		/// <summary>
		/// ForceQuit stops an AI that may still be working between StartAI and AIDone when the page
		/// is left.
		/// </summary>
		public override void Deinit()
		{
			m_game_res.board_vis.BoardVisible = false;
			if (m_ai != null)
				m_ai.ForceQuit();
		}

		public override void Update(MainUI ui, float delta_t)
		{
			if (!IsTopmost)
			{
				return;
			}

			// Pausing returns at once, so no game input is handled on the frame the pause page is
			// pushed.
			if (Controller.WasPressed(ControllerButton.Start) ||
				Controller.WasPressed(ControllerButton.KeyEsc))
			{
				m_res.sound_bank.PlayCue("MenuSelect");
				ui.PushPage(new PausePage());
				return;
			}

			if (m_ai != null && m_active_player == 1)
			{
				UpdateAI();
			}
			else
			{
				UpdateGame(delta_t);
			}

			m_show_active_player_countdown -= delta_t;
			if (m_show_active_player_countdown < 0)
				m_show_active_player_countdown = 0;

			UpdateUI();

			// The done page is pushed only after this frame's UI has been drawn.
			if (m_game_complete)
			{
				ui.PushPage(new GameDonePage());
			}
		}

		/// <summary>
		/// Drives an AI turn across frames: state None starts the AI, WaitingForAI polls AIDone
		/// each frame, then applies DoFinalMove and ends the turn. The active pieces are cleared
		/// every frame so no human cursor is shown meanwhile.
		/// </summary>
		private void UpdateAI()
		{
			m_game_res.board.active_edit_piece = null;
			m_game_res.board.active_player_piece = null;
			switch (m_ai_state)
			{
				case AITurnState.None:
					if (m_game_res.board.HasGameCompleted ||
						m_game_res.board.HasPlayerCompleted((PlayerIndex)m_active_player))
					{
						m_ai_state = AITurnState.AllDone;
						break;
					}
					m_ai.StartAI((PlayerIndex)m_active_player, m_players);
					m_ai_state = AITurnState.WaitingForAI;
					break;

				case AITurnState.WaitingForAI:
					if (!m_ai.AIDone())
					{
						break;
					}
					m_ai.DoFinalMove();
					m_ai_state = AITurnState.None;
					NextTurn();
					break;
			}
		}

		private enum AITurnState
		{
			None,
			WaitingForAI,
			AllDone,
		}

		/// <summary>
		/// A click outside the board switches to drag mode, and all game input is ignored until the
		/// left button is released. Otherwise hover, stick, buttons and wheel adjust the cursor,
		/// rotation and selected piece, and the result is clamped before syncing the board's
		/// preview.
		/// </summary>
		private void UpdateGame(float delta_t)
		{
			var board = m_game_res.board;
			var board_vis = m_game_res.board_vis;

			if (!m_res.controller.MouseDragMode)
			{
				// possibly the mouse controls the active piece
				var is_wall_piece = (board.active_edit_piece != null);
				// Wall pieces snap to connection points and other pieces to cells, so the mouse
				// mapping depends on the selected piece type.
				var mousepos = GetMouseBoardLocation(is_wall_piece);
				if (mousepos != null)
				{
					ActivePlayer.PiecePosition = mousepos.Value;
				}
				else if (m_res.controller.WasPressed(ControllerButton.MouseLeft))
				{
					// Mouse outside the board. If the player presses the left mouse
					// button now, there's a good chance he/she wants to drag the
					// view and not do anything on the game board.
					m_res.controller.MouseDragMode = true;
					return;
				}
			}
			else
			{
				if (m_res.controller.IsUp(ControllerButton.MouseLeft))
				{
					m_res.controller.MouseDragMode = false;
				}
				return;
			}

			// control the active button/wall with the keyboard
			var left_stick = m_res.controller.LeftStick;
			var move_dir = board_vis.GetBoardDirectionFromController(left_stick);
			if (move_dir != Point.Zero)
			{
				m_move_pause -= delta_t;
				// Holding the stick repeats every MovePauseTime: at 60 fps the first frame moves,
				// then the next move comes about 12 frames later.
				if (m_move_pause <= 0)
				{
					PointUtil.Add(ref ActivePlayer.PiecePosition, move_dir);
					m_move_pause = MovePauseTime;
				}
			}
			else
			{
				m_move_pause = 0;
			}

			if (m_res.controller.WasPressed(ControllerButton.A) ||
				m_res.controller.WasPressed(ControllerButton.MouseLeft))
			{
				// An illegal move returns false and the turn continues, so rotation and selection
				// below still apply this frame.
				if (MakeMove())
				{
					NextTurn();
					return;
				}
			}

			if (m_res.controller.WasPressed(ControllerButton.LT))
			{
				m_res.sound_bank.PlayCue("MenuSelect");
				ActivePlayer.PieceAngle = MathUtil.WrapRange(ActivePlayer.PieceAngle - 1, 0, 4);
			}
			if (m_res.controller.WasPressed(ControllerButton.RT) ||
				m_res.controller.WasPressed(ControllerButton.MouseRight))
			{
				m_res.sound_bank.PlayCue("MenuSelect");
				ActivePlayer.PieceAngle = MathUtil.WrapRange(ActivePlayer.PieceAngle + 1, 0, 4);
			}

			var left = m_res.controller.WasPressed(ControllerButton.LB) ||
				m_res.controller.WasPressed(ControllerButton.MouseWheelUp);
			var right = m_res.controller.WasPressed(ControllerButton.RB) ||
				m_res.controller.WasPressed(ControllerButton.MouseWheelDown) ||
				m_res.controller.WasPressed(ControllerButton.KeySpace);
			if (left || right)
			{
				if (left)
				{
					m_res.sound_bank.PlayCue("MenuSelect");
					// Stepping one back before searching backward, or one forward before searching
					// forward, guarantees a different piece when one exists.
					MoveActiveToValidPiece(-1, -1);
				}
				if (right)
				{
					m_res.sound_bank.PlayCue("MenuSelect");
					MoveActiveToValidPiece(1, 1);
				}
			}

			// Clamping comes after every movement source, including the mouse, so the preview
			// below never uses an out-of-range position.
			ValidatePosition();

			// update current wall piece location
			if (board.active_edit_piece != null)
			{
				// Placement validity is recomputed only when the position or angle actually
				// changed.
				if (board.active_edit_piece.Position != ActivePlayer.PiecePosition ||
					board.active_edit_piece.Angle != ActivePlayer.PieceAngle)
				{
					board.active_edit_piece.Position = ActivePlayer.PiecePosition;
					board.active_edit_piece.Angle = ActivePlayer.PieceAngle;
					m_game_res.board.active_edit_piece.CurrentPlaceIsValid = m_game_res.board.active_edit_piece.ValidOnBoard(m_game_res.board);

				}
			}

			// update current player marker position
			if (board.active_player_piece != null)
			{
				board.active_player_piece_position = ActivePlayer.PiecePosition;
			}
		}

		/// <summary>
		/// Player panels are 140x120 boxes from (30,30), stacked 125 px apart, so player 2 (i=1)
		/// starts at y=155. The active player's box gets background alpha 150, the others 20.
		/// </summary>
		private void UpdateUI()
		{
			Vector2 starty = new Vector2(30, 30);
			Vector2 bsize = new Vector2(140, 120);
			Vector2 yadd = new Vector2(0, bsize.Y + 5);

			Vector2 cpos = starty;

			var r = UIBegin();

			if (m_show_active_player_countdown > 0)
			{
				var col = BoardVisualizer.GetPlayerColor((PlayerIndex)m_active_player);
				float opacity = 1.0f;
				if (m_show_active_player_countdown < ShowActivePlayerFadeInTime)
					opacity = m_show_active_player_countdown / ShowActivePlayerFadeInTime;
				if (m_show_active_player_countdown > ShowActivePlayerTime - ShowActivePlayerFadeOutTime)
					opacity = (ShowActivePlayerTime - m_show_active_player_countdown) / ShowActivePlayerFadeOutTime;
				var col2 = new Color(col.R, col.G, col.B, (byte)(opacity * 255));
				r.WindowStartCentered(40, 800, 200, new Color(0, 0, 0, 0));
				r.WriteLineCentered(PlayerStrings[m_active_player], col2, 4);
				r.WindowEnd();
			}

			for (int i = 0; i < m_game_res.board.PlayerCount; ++i)
			{
				int bkgcol = (i == m_active_player) ? 150 : 20;

				r.WindowStart(cpos, cpos + bsize, new Color(0, 0, 0, bkgcol));
				cpos += yadd;

				r.WriteLineCentered(PlayerStrings[i], BoardVisualizer.GetPlayerColor((PlayerIndex)i, 0.75f));

				if (m_players[i].FinishPosition < 0)
				{
					// draw the inventory
					for (int j = 0; j < 9; ++j)
					{
						// The nine wall types form a 3x3 grid: j=5 gives column 2, row 1, so the
						// icon sits at (95,60) inside the panel.
						var xx = j % 3;
						var yy = j / 3;
						var posx = 5 + (xx * 45);
						var posy = 35 + (yy * 25);

						Color col = new Color(119, 119, 119);
						// Only wall selections are highlighted, since j never exceeds 8.
						if (i == m_active_player && j == (int)ActivePlayer.ActivePiece)
							col = Color.White;

						r.DrawIconAndTextAt(new Vector2(posx, posy), m_res.tex_wall_icons[j], m_players[i].PieceCount[j].ToString(), col, 0.6f);
					}
				}
				else
				{
					// Player has completed the game, draw a trophy
					r.DrawIconAtCentered(m_res.tex_trophies[m_players[i].FinishPosition], 35, 0.15f);
				}

				r.WindowEnd();
			}


			UIEnd();
		}

		// Called when a player turn starts. Use this to find to
		// your active piece on the board.
		private void InitTurn()
		{
			// An initial move of 0 keeps the previously selected piece if the player still has it,
			// otherwise searches forward.
			MoveActiveToValidPiece(1, 0);

			m_game_res.board_vis.ActivePlayer = ActivePlayer.Index;

			m_show_active_player_countdown = ShowActivePlayerTime;
		}

		/// <summary>
		/// Steps through piece ids, wrapped by MathUtil.WrapRange with bounds 0 and 18, until
		/// PlayerHasPiece accepts one. It then publishes it to the board: at most one of
		/// active_edit_piece and active_player_piece is non-null, because GetWallPiece and
		/// GetPlayerPiece split on Button1. It also recomputes the wall's validity or the button's
		/// reachable destinations.
		/// </summary>
		private void MoveActiveToValidPiece(int direction, int initial_move)
		{
			// find a piece that the player has
			int np = (int)ActivePlayer.ActivePiece;
			np = MathUtil.WrapRange(np + initial_move, 0, 18);

			while (!PlayerHasPiece(ActivePlayer.Index, (GamePieces)np))
			{
				np = MathUtil.WrapRange(np + direction, 0, 18);
			}

			ActivePlayer.ActivePiece = (GamePieces)np;

			m_game_res.board.active_edit_piece = GetWallPiece(ActivePlayer.ActivePiece);
			m_game_res.board.active_player_piece = GetPlayerPiece(ActivePlayer.Index, ActivePlayer.ActivePiece);

			if (m_game_res.board.active_edit_piece != null)
				m_game_res.board.active_edit_piece.CurrentPlaceIsValid = m_game_res.board.active_edit_piece.ValidOnBoard(m_game_res.board);
			m_game_res.board.active_player_piece_destinations.Clear();
			if (m_game_res.board.active_player_piece != null)
				m_game_res.board.GetPieceDestinations(m_game_res.board.active_player_piece, m_game_res.board.active_player_piece_destinations);
		}

		/// <summary>
		/// Walls are owned by inventory count; other pieces count only while on the board and
		/// unfinished.
		/// </summary>
		private bool PlayerHasPiece(PlayerIndex plr, GamePieces piece)
		{
			if (piece < GamePieces.Button1)
			{
				return m_players[(int)plr].PieceCount[(int)piece] > 0;
			}
			return (GetPlayerPiece(plr, piece) != null);
		}

		private static string[] PlayerStrings = new string[]
		{
			"Player 1",
			"Player 2",
			"Player 3",
			"Player 4",
		};

		/// <summary>
		/// Ordered to match the wall values of GamePieces, PieceCount and tex_wall_icons. The
		/// selected entry itself becomes active_edit_piece and has its Position and Angle changed.
		/// </summary>
		static public WallPiece[] WallPieces = new WallPiece[]
		{
			WallPiece.PieceStraight1,
			WallPiece.PieceStraight2,
			WallPiece.PieceStraight3,
			WallPiece.PieceCorner,
			WallPiece.PieceCross,
			WallPiece.PieceS1,
			WallPiece.PieceS2,
			WallPiece.PieceL1,
			WallPiece.PieceL2,
		};

		// return null if this piece type is not a wall
		private WallPiece GetWallPiece(GamePieces piece)
		{
			int index = (int)piece;
			return (piece < GamePieces.Button1) ? WallPieces[index] : null;
		}

		// return null if this piece type is a wall, or if the player's piece
		// is not on the board or has already finished
		private PlayerPiece GetPlayerPiece(PlayerIndex plr, GamePieces piece)
		{
			if (piece < GamePieces.Button1)
				return null;

			// Subtracting Button1 turns the piece id into a zero-based button number.
			var plr_piece = m_game_res.board.GetPiece(plr, piece - GamePieces.Button1);
			if (plr_piece == null || plr_piece.Finished)
				return null;

			return plr_piece;
		}

		// keep active position within valid range
		private void ValidatePosition()
		{
			Point pos = ActivePlayer.PiecePosition;
			var max = Board.Size;
			if (ActivePlayer.ActivePiece >= GamePieces.Button1)
			{
				max--;
			}

			if (pos.X < 0) pos.X = 0;
			if (pos.Y < 0) pos.Y = 0;
			if (pos.X > max) pos.X = max;
			if (pos.Y > max) pos.Y = max;

			ActivePlayer.PiecePosition = pos;
		}

		/// <summary>
		/// A wall is committed only if PlaceOnBoard accepts it, and only then is its count
		/// decremented. A button moves only to a cell in the destination list computed when it was
		/// selected.
		/// </summary>
		private bool MakeMove()
		{
			var board = m_game_res.board;
			if (board.active_edit_piece != null)
			{
				// try to make the move (fails if illegal)
				if (board.active_edit_piece.PlaceOnBoard(board))
				{
					m_res.sound_bank.PlayCue("WallPlace");
					ActivePlayer.PieceCount[(int)ActivePlayer.ActivePiece]--;
					return true;
				}
			}
			else if (board.active_player_piece != null &&
					board.active_player_piece_destinations.Contains(ActivePlayer.PiecePosition))
			{
				// do the move
				m_res.sound_bank.PlayCue("PieceMove");
				board.active_player_piece.Position = ActivePlayer.PiecePosition;
				return true;
			}
			return false;
		}

		private void NextTurn()
		{
			var board = m_game_res.board;

			// Selections are cleared before SaveUndo is taken.
			board.active_edit_piece = null;
			board.active_player_piece = null;
			board.active_player_piece_destinations.Clear();

			board.SaveUndo();

			// Did the player finish in this turn?
			if (board.HasPlayerCompleted(ActivePlayer.Index))
			{
				ActivePlayer.FinishPosition = m_finished_count;
				m_finished_count++;
			}

			// On completion the active player is not advanced, and Update pushes the done page.
			if (board.HasGameCompleted)
			{
				m_game_complete = true;
				return;
			}

			// find next player who has not finished
			do
			{
				m_active_player = (m_active_player + 1) % m_players.Length;
			}
			while (board.HasPlayerCompleted((PlayerIndex)m_active_player));

			InitTurn();
		}

		// Gets the location the mouse is hovering on.
		// This is either a board cell or a wall connection point.
		private Point? GetMouseBoardLocation(bool wall_mode)
		{
			var mousevec = m_res.controller.UnscaledMousePos;

			var nearv = new Vector3(mousevec.X, mousevec.Y, 0);
			var farv = new Vector3(mousevec.X, mousevec.Y, 1);

			var proj = m_game_res.board_vis.ProjectionMatrix;
			var view = m_game_res.board_vis.CameraMatrix;
			var world = Matrix.Identity;

			var nearp = m_res.graphics.GraphicsDevice.Viewport.Unproject(nearv, proj, view, world);
			var farp = m_res.graphics.GraphicsDevice.Viewport.Unproject(farv, proj, view, world);

			var dir = farp - nearp;
			dir.Normalize();

			var ray = new Ray(nearp, dir);
			var plane = new Plane(new Vector3(0, 1, 0), -0.25f);

			float? distance;
			ray.Intersects(ref plane, out distance);

			// A ray that misses the plane, e.g. one parallel to it, gives no location.
			if (distance == null)
				return null;

			var worldp = nearp + dir * distance.Value;
			worldp += new Vector3(5.5f, 0, 5.5f);

			if (!wall_mode)
			{
				worldp += new Vector3(0.5f, 0, 0.5f);
			}
			else
			{
				worldp += new Vector3(1, 0, 1);
			}

			var rpos = new Point((int)worldp.X, (int)worldp.Z);

			// The sign is tested on the float, because the int cast truncates toward zero and
			// would turn -0.5 into cell 0.
			if (worldp.X < 0 || worldp.Z < 0)
				return null;
			if (wall_mode)
			{
				if (rpos.X > Board.Size || rpos.Y > Board.Size)
					return null;
			}

			if (!wall_mode)
			{
				if (rpos.X >= Board.Size || rpos.Y >= Board.Size)
					return null;
			}

			return rpos;
		}

		private const float MovePauseTime = 0.2f;
	}
}
