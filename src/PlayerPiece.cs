/*
 * Holds one player's piece: its cell, owner and index, a start cell spread along the player's
 * start line, and whether it has reached the goal line that GetGoalPieces gives as start,
 * direction and length. Each goal line is parallel to its start line, at the other of coordinates
 * 0 and 10.
 */
using Microsoft.Xna.Framework;

namespace Melveren
{
	public class PlayerPiece
	{
		public Point Position;
		public PlayerIndex Player;
		public int PieceIndex;

		/// <summary>
		/// A column goal (dir.X 0) is reached when Position.X matches it, and a row goal when
		/// Position.Y matches.
		/// </summary>
		public bool Finished {
			get {
                Point dest_pos, dir;
                int count;
                GetGoalPieces(Player, out dest_pos, out dir, out count);

                if (dir.X == 0 && Position.X == dest_pos.X)
                    return true;

                if (dir.Y == 0 && Position.Y == dest_pos.Y)
                    return true;

                return false;
			}
		}
	
		public PlayerPiece(PlayerIndex plr, int piece_idx, int total_pieces)
		{
			this.Player = plr;
			this.PieceIndex = piece_idx;
			
			Point startPos, dir;
			int length;
			switch (plr) {
			case PlayerIndex.Two:   startPos = new Point(0, 0); dir = new Point(1, 0); length = Board.Width; break;
			case PlayerIndex.Three: startPos = new Point(0, 0); dir = new Point(0, 1); length = Board.Height; break;
			case PlayerIndex.Four:  startPos = new Point(10, 0); dir = new Point(0, 1); length = Board.Height; break;
			case PlayerIndex.One:
			default: startPos = new Point(0, 10); dir = new Point(1, 0); length = Board.Width; break;
			}
			
			// Pieces are spread evenly with truncation: length 10 and 3 pieces give offsets 2, 5
			// and 7.
			int relative_pos = (int)((1 + piece_idx) * ((float)length / (total_pieces + 1)));
			Position = PointUtil.Add(startPos, PointUtil.Scale(dir, relative_pos));
		}
	
		public static void GetGoalPieces(PlayerIndex plr, out Point start_pos, out Point dir, out int len)
		{
			switch (plr) {
			case PlayerIndex.Two:   start_pos = new Point(0, 10); dir = new Point(1, 0); len = Board.Width; break;
			case PlayerIndex.Three: start_pos = new Point(10, 0); dir = new Point(0, 1); len = Board.Height; break;
			case PlayerIndex.Four:  start_pos = new Point(0, 0); dir = new Point(0, 1); len = Board.Height; break;
			case PlayerIndex.One:
			default: start_pos = new Point(0, 0); dir = new Point(1, 0); len = Board.Width; break;
			}
		}
	}
}
