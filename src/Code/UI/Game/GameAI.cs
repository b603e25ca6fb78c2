using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;

namespace Melveren.UI {
	public class GameAI {
		private const bool UseTimeInsteadOfDepth = false;
		/// <summary>
		/// At depth 1 only the mover's own moves are tried, each scored by the evaluation from the
		/// opponent's side and negated.
		/// </summary>
		private const int MaxDepth	= 1;
		private const int MaxSecs	= 5;	
		
		// We won't sample all, random skip
		private const int MaxBranchesPerLevel = 9999;

		// Place many to reduce position/angle combinations (with this limit it is more beneficial to place pieces, not walls)
		private const int MaxMovesPerWall = 9999;

		// Private board that we use to simulate moves
		private Board m_play_board;	// Given, not fresh (AI is black box so we don't know the state there)
		private Board m_ai_board;	// Our private hidden state

		// Running thread
		private Thread m_running_thread; // null == none
		
		// Found move for the execution
		private GameAIMove? m_final_move;
		
		// State pool for two players and branching
		private GameAIStatePool m_state_pool;

		// State
		private PlayerIndex m_start_plr;
		private PlayerInventory[] m_start_inventory;

		// Internal state (temporaries)
		private List<Point> m_temp_points = new List<Point>();
		private bool[,] m_temp_can_test = new bool[Board.Width + 1, Board.Height + 1];
		private RandomSkipper m_skipper_piece = new RandomSkipper();
		private RandomSkipper m_skipper_xy = new RandomSkipper();
		private int m_current_depth;

		// Stats
		private int m_last_run_successor_count;

		public GameAI(Board b) {
			m_play_board = b;

			m_ai_board = new Board();
			m_ai_board.Init(b.PlayerCount, b.PieceCount);

			m_state_pool = new GameAIStatePool(b.PlayerCount);
		}

		// Operations
		public void StartAI(PlayerIndex plr, PlayerInventory[] inv) {
			// Locks on this so that starting, finishing and reading the thread handle do not
			// interleave.
			lock (this) {
				if (m_running_thread != null) {
					throw new Exception("Already running!");
				}

				m_final_move = null;
				m_start_plr = plr;
				m_start_inventory = inv;
				m_running_thread = new Thread(MainAI);
				m_running_thread.Start();
			}
		}

		public void ForceQuit() {
			lock (this) {
				if (m_running_thread != null) {
					try {
						m_running_thread.Abort();
					}
					catch {
						// we don't care anymore
					}
				}
			}
		}

		// Checks
		public bool AIDone() {
			bool done;
			lock (this)
				done = (m_running_thread == null);
			return done;
		}

		// Does the final move - call only when AIDone() == true
		public void DoFinalMove() {
			lock (this) {
				if (m_final_move.HasValue) {
					ApplyMove(m_final_move.Value, m_play_board);
					// Only wall moves use up inventory. m_start_inventory is the caller's array,
					// so the caller sees the decrement.
					if (m_final_move.Value.wall_instead_of_piece) {
						m_start_inventory[(int) m_start_plr].PieceCount[m_final_move.Value.index]--;
					}
				}

				m_final_move = null;
			}
		}

		//
		// AI
		//
		private void MainAI() {
			m_state_pool.Clear();

			// Prepare the top-level state
			GameAIState top_level_state = m_state_pool.Alloc();
			top_level_state.plr = m_start_plr;
			top_level_state.CopyInventory(m_start_inventory);
			top_level_state.board_state.CopyFrom(m_play_board);

			// Clear the current thing
			m_final_move = null;

			// Run the search
			AlphaBetaNegamax(top_level_state, MaxDepth);
			
			// Restore order
			lock (this) {
				// The search thread clears its own handle; AIDone reports true only after this
				// point.
				m_running_thread = null;
			}
		}

		/// <summary>
		/// Deepens one ply per pass until MaxSecs has passed. Each pass overwrites m_final_move at
		/// its root.
		/// </summary>
		private float IterativeAlphaBetaNegamax(GameAIState state) {
			float value = 0.0f;
			m_current_depth = 0;

			int depth = 0;
			DateTime start_time = DateTime.Now;
			while (true) {
				TimeSpan time_diff = DateTime.Now - start_time;
				if (time_diff.Seconds >= MaxSecs) {
					break;
				}

				depth++;
				value = AlphaBetaNegamax(state, depth);
			}

			TimeSpan time_diff2 = DateTime.Now - start_time;
			Console.WriteLine("AI: Got to iteration depth " + m_current_depth + " in " + time_diff2.Seconds + " seconds");

			return value;
		}

		private float AlphaBetaNegamax(GameAIState state, int depth) {
			m_current_depth = depth;
			return NegamaxValue(state, depth, -9999.0f, 9999.0f);
		}

		// Negamax search with alpha-beta pruning
		private float NegamaxValue(GameAIState state, int depth, float alpha, float beta) {
			// m_ai_board is one scratch board shared by every level. Each call reloads it from its
			// own state because the recursion below overwrites it, and the evaluation features
			// read it directly.
			state.board_state.CopyTo(m_ai_board);

			// If game is over, we just return
			if (m_ai_board.HasGameCompleted) {
				// Finished games score a flat ±100 from state.plr's view, whatever the remaining
				// depth.
				if (m_ai_board.HasPlayerCompleted(state.plr)) {
					return 100.0f;
				}
				else {
					return -100.0f;
				}
			}
			
			// Deepest level
			if (depth <= 0) {
				return EvaluateCurrent(state);
			}

			// Get next levels
			List<GameAIMove> successors = state.successors;
			successors.Clear();
			GetSuccessors(successors, state);

			if (depth == m_current_depth) {
				m_last_run_successor_count = successors.Count;
				Console.WriteLine("AI: Toplevel has " + m_last_run_successor_count + " branches (max search depth is " + m_current_depth + ")");
			}

			// Branch state to use in the branches
			GameAIState ai_state = m_state_pool.Alloc();
			ai_state.plr = state.NextPlayer;

			// Loop
			float best_value = -9999.0f;
			for (int i = 0; i < successors.Count; i++)  {
				GameAIMove next = successors[i];

				// For every successor move, setup a state and update it - we will iterate the ai_state AI recursively
				ai_state.CopyInventory(state);
				
				// Apply to a fresh copy
				state.board_state.CopyTo(m_ai_board);
				ApplyMove(next, m_ai_board);
				ai_state.board_state.CopyFrom(m_ai_board);
				if (next.wall_instead_of_piece) {
					ai_state.plr_inv[(int) state.plr][next.index]--;
				}

				// Search deeper
				float val = -NegamaxValue(ai_state, depth - 1, -beta, -alpha);
				if (val > best_value) {
					// Only the root records the move; m_current_depth marks which call is the
					// root.
					if (depth == m_current_depth) {
						m_final_move = next;
					}

					best_value = val;
					if (best_value > alpha) {
						alpha = best_value;
						if (alpha >= beta) {
							break;
						}
					}
				}
			}

			if (depth == m_current_depth) {
				Console.WriteLine("AI: Got a move, heurestic value " + best_value);
			}

			m_state_pool.Free(ai_state);
			return best_value;
		}

		// From the point of view of state.plr (we are always max)
		private float EvaluateCurrent(GameAIState state) {
			float feat_pos_me = PositionFeature(state.plr);
			float feat_pos_enemy = -PositionFeature(state.NextPlayer);
			float feat_diff = DifferenceFeature(state.plr, state.NextPlayer);
			float feat_dist_me = DistToNextLine(state.plr);
			float feat_dist_enemy = -DistToNextLine(state.NextPlayer);

			// The enemy terms are negated above, so they count against state.plr. feat_diff has
			// weight 0 and has no effect on the score.
			return 2.0f * feat_pos_me +
				1.0f * feat_pos_enemy +
				0.0f * feat_diff +
				2.0f * feat_dist_me +
				5.0f * feat_dist_enemy;
		}

		// Gets the position feature on a 0 .. 1 scale
		private float PositionFeature(PlayerIndex plr) {
			float best_pos = 0.0f;
			for (int i = 0; i < m_ai_board.PieceCount; i++) {
				PlayerPiece p = m_ai_board.GetPiece(plr, i);
				if (p.Finished) continue;

				// Max value for that piece
				
				float real_y;

				if (plr == PlayerIndex.One) {
					real_y = p.Position.Y;
				}
				else {
					// Mirrors y so both players score 1 nearest their goal side. At y = 3, player
					// One gets 0.7 and the other player gets 0.3.
					real_y = 10 - p.Position.Y;
				}

				float curr = 1.0f - (real_y / 10.0f);
				if (curr > best_pos) {
					best_pos = curr;
				}
			}

			return best_pos;
		}

		// Returns on 0 .. 1 scale (higher is better for plr), min move is 0, full move is 1.
		private float DifferenceFeature(PlayerIndex plr, PlayerIndex plr_opp) {
			float my_feat = PositionFeature(plr);
			float opp_feat = PositionFeature(plr_opp);

			return my_feat - opp_feat;
		}

		private float DistToNextLine(PlayerIndex plr) {
			int best_dist = 99999;
			for (int i = 0; i < m_ai_board.PieceCount; i++) {
				PlayerPiece p = m_ai_board.GetPiece(plr, i);
				if (p.Finished) continue;

				int curr_y = p.Position.Y;
				
				// Add to direction, otherwise the piece is confused and sees itself "in the way"
				if (plr == PlayerIndex.One) {
					curr_y--;
				}
				else {
					curr_y++;
				}

				int dist = m_ai_board.DistanceToHorizLine(curr_y, p);

				if (dist < best_dist) {
					best_dist = dist;
				}
			}

			// A distance of 0 gives 1 and 121 gives 0. If every piece is finished, best_dist stays
			// 99999 and the result is far below 0.
			float unit = (1.0f / 121.0f);

			float new_dist = best_dist * unit;
			return 1.0f - new_dist;
		}


		// Applies the given GameAIMove onto the given board
		private void ApplyMove(GameAIMove move, Board board) {

			if (move.wall_instead_of_piece) {
				// Wall move, same action as UI
				WallPiece w = GamePage.WallPieces[move.index];

				w.Angle = move.angle;
				w.Position = move.position;

				w.PlaceOnBoard(board);
			}
			else {
				// Piece move is trivial
				PlayerPiece p = board.GetPiece(move.player, move.index);
				p.Position = move.position;
			}
		}

		// Gets successors on the given state - adds the child states into dest in order
		private void GetSuccessors(List<GameAIMove> dest, GameAIState state) {
			// Prepare for testing testing
			Array.Clear(m_temp_can_test, 0, m_temp_can_test.Length);

			//
			// First give the nearby areas where pieces and walls are as good candidates
			//

			// Add where the pieces are (except goals) with a small area
			for (int i = 0; i < m_ai_board.PieceCount; i++) {
				PlayerPiece p = m_ai_board.GetPiece(state.plr, i);
				if (p.Finished) continue;
			
				// Add all the possible moves for it
				m_ai_board.GetPieceDestinations(p, m_temp_points);

				// Go through the destinations in random order
				m_skipper_piece.Init(m_temp_points.Count);
				while (!m_skipper_piece.Done) {
					
					GameAIMove piece_move = new GameAIMove();
					piece_move.player = state.plr;
					piece_move.index = i;
					piece_move.position = m_temp_points[m_skipper_piece.Next()];

					// Found, add it
					dest.Add(piece_move);

					// Add an area near their current local area as the next candidate
					FillCanTest(piece_move.position.X, piece_move.position.Y, 4, 4);
				}
			}

			// Add where the walls are (with a small area)
			for (int y = 0; y <= Board.Height; y++) {
				for (int x = 0; x <= Board.Width; x++) {
					// Horizontal walls have no entry at x == Width, and vertical walls have none
					// at y == Height.
					if (x < Board.Width && m_ai_board.wall_horiz[x, y]) {
						FillCanTest(x, y, 4, 4);
					}
					if (y < Board.Height && m_ai_board.wall_vert[x, y]) {
						FillCanTest(x, y, 4, 4);
					}
				}
			}

			//
			// Cycle through for the walls free space start
			//

			// Walls go after the pieces, so we will be skipped on max branches exceeded
			m_skipper_piece.Init(GamePage.WallPieces.Length);
			while (!m_skipper_piece.Done) {
				int wall_id = m_skipper_piece.Next();

				WallPiece wp = GamePage.WallPieces[wall_id];
				int num_angles = wp.UniqueAngles;

				// No walls in the state's inventory, skip it
				if (state.plr_inv[(int) state.plr][wall_id] <= 0) continue;

				// Trim the amount of wall placements to a resonable total
				int curr_branch_count = 0;
				// Wall positions run over grid corners 0..Width and 0..Height, which is also why
				// m_temp_can_test has the extra row and column.
				int max_x = Board.Width + 1; // We can fit on the tile as well so +1
				int max_y = Board.Height + 1; // We can fit on the tile as well so +1

				// Wall skipper
				m_skipper_xy.Init(max_x * max_y * num_angles);

				while (!m_skipper_xy.Done) {
					int cursor = m_skipper_xy.Next();

					// The cursor packs angle + num_angles * (x + max_x * y). With 4 angles and
					// max_x 11, cursor 93 gives angle 1, then 23 gives x 1 and y 2.
					wp.Angle = cursor % num_angles;
					cursor /= num_angles;

					wp.Position.X = cursor % max_x;
					cursor /= max_x;
					wp.Position.Y = cursor;

					// Test if this is on an interesting position
					if (m_temp_can_test[wp.Position.X, wp.Position.Y] && wp.ValidOnBoard(m_ai_board)) {
						// Placeable
						GameAIMove wall_move = new GameAIMove();
						wall_move.player = state.plr;
						wall_move.wall_instead_of_piece = true;
						wall_move.index = wall_id;
						wall_move.angle = wp.Angle;
						wall_move.position = wp.Position;
					
						dest.Add(wall_move);

						// Early out for top-level exceeds
						if (dest.Count >= MaxBranchesPerLevel) {
							return;
						}

						// End siblings abuse
						curr_branch_count++;
						if (curr_branch_count >= MaxMovesPerWall) {
							break; // Next piece instead
						}
					}
				}
			}
		}

		// We mark affected areas here, this questions is asked twice
		private void FillCanTest(int x, int y, int w, int h) {
			// Centres the box on (x, y). With w = h = 4 it shifts by 2, marking x-2..x+1 and
			// y-2..y+1. Cells outside the grid are clipped.
			x -= (w + 1) / 2;
			y -= (h + 1) / 2;

			int max_x = m_temp_can_test.GetLength(0);
			int max_y = m_temp_can_test.GetLength(0);

			while (h-- > 0) {
				if (y >= max_y) return;

				if (y >= 0) {
					int x_iter = x;
					int w_iter = w;
					while (w_iter-- > 0) {
						if (x_iter >= max_x) break;

						if (x_iter >= 0) {
							m_temp_can_test[x_iter, y] = true;
						}

						x_iter++;
					}
				}

				y++;
			}
		}
	}
}
