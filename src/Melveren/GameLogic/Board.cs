/*
 * Holds the state of an 11×11 board: the players' pieces, the wall edges between cells, and the
 * current selection. It also answers the move and reachability questions the game asks about that
 * state. DoesHitWall is the single test for walls and the board edge, and every search here goes
 * through it. TestMoveDir builds a piece's moves from it, stepping one cell, jumping over opponent
 * pieces and turning sideways when a wall stops a jump. Two flood fills share one scratch stack
 * and table: DistanceToHorizLine counts steps to the nearest goal cell, and CanPlayerComplete
 * checks that a player's pieces can still reach their goals. Init resets pieces and walls and then
 * stores the single undo snapshot, which DoUndo restores and SaveUndo replaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;

namespace Melveren
{
    public class Board
    {
        /// <summary>
        /// Width and Height size the cell grid. The wall arrays below get one extra entry along the
        /// axis they divide, because a row of 11 cells has 12 edges.
        /// </summary>
        public const int Width = 11;
        public const int Height = 11;
        public const int Size = 11;

        int m_player_count; // max is 4
        int m_piece_count; // max is 4

        /// <summary>
        /// Holds every player's pieces, grouped by player and then by piece index, in the order
        /// Init adds them. BoardState snapshots restore positions by list index, so this order must
        /// not change between SaveUndo and DoUndo.
        /// </summary>
        public List<PlayerPiece> pieces;

        public WallPiece active_edit_piece;

        public PlayerPiece active_player_piece;
        public Point active_player_piece_position;
        public List<Point> active_player_piece_destinations = new List<Point>();

        public int PlayerCount { get { return m_player_count; } }
        public int PieceCount { get { return m_piece_count; } }

        /// <summary>
        /// True only if CanPlayerComplete passes for every player from 0 to PlayerCount - 1. It
        /// stops at the first player that fails.
        /// </summary>
        public bool CanBeCompleted { get
        {
            for (int i_player = 0; i_player < PlayerCount; i_player++)
            {
                if (!CanPlayerComplete((PlayerIndex)i_player))
                    return false;
            }
            return true;
        } }
        /// <summary>
        /// True when the unfinished pieces belong to at most one player, including when none are
        /// left. For example, two unfinished pieces of one player with all others finished gives
        /// true; one more unfinished piece of a second player gives false.
        /// </summary>
        public bool HasGameCompleted { get
        {
            PlayerIndex? check_plr = null;
            for (int i_piece = 0; i_piece < pieces.Count; i_piece++)
            {
                PlayerPiece piece = pieces[i_piece];
                if (piece.Finished)
                    continue;
                if (check_plr != null && check_plr != piece.Player)
                    return false;
                check_plr = piece.Player;
            }
            return true;
        } }

        /// <summary>
        /// wall_horiz[x, y] is the edge crossed moving Up from row y, which is also the edge
        /// crossed moving Down from row y - 1. wall_vert[x, y] is likewise the edge crossed moving
        /// Left from column x.
        /// </summary>
        public bool[,] wall_horiz = new bool[Width, Height + 1];
        public bool[,] wall_vert = new bool[Width + 1, Height];
        /// <summary>
        /// Holds one flag per grid corner. It is cleared and snapshotted together with the walls.
        /// </summary>
        public bool[,] filled_intersection = new bool[Width + 1, Height + 1];

        /// <summary>
        /// Holds a single level of undo: each SaveUndo overwrites the previous snapshot.
        /// </summary>
        BoardState m_undo = new BoardState();

        public Board()
        {
            pieces = new List<PlayerPiece>();
        }

        /// <summary>
        /// Rebuilds the piece list as plrs × piece_cnt pieces, clears all walls and the selection
        /// state, and then snapshots the result. A DoUndo straight after Init therefore returns to
        /// this fresh board.
        /// </summary>
        public void Init(int plrs, int piece_cnt)
        {
            m_player_count = plrs;
            m_piece_count = piece_cnt;

            pieces.Clear();
            for (int i = 0; i < plrs; i++)
            {
                for (int j = 0; j < piece_cnt; j++)
                {
                    pieces.Add(new PlayerPiece((PlayerIndex)i, j, piece_cnt));
                }
            }

            Array.Clear(wall_horiz, 0, wall_horiz.Length);
            Array.Clear(wall_vert, 0, wall_vert.Length);
            Array.Clear(filled_intersection, 0, filled_intersection.Length);

            active_edit_piece = null;
            active_player_piece = null;
            active_player_piece_destinations.Clear();

            SaveUndo();
        }

        /// <summary>
        /// Restores piece positions and walls from the last SaveUndo. Finished flags and the active
        /// selection are not part of the snapshot, so they keep their current values.
        /// </summary>
        public void DoUndo()
        {
            m_undo.CopyTo(this);
        }

        public void SaveUndo()
        {
            m_undo.CopyFrom(this);
        }

        /// <summary>
        /// Also returns true when plr owns no pieces at all.
        /// </summary>
        public bool HasPlayerCompleted(PlayerIndex plr)
        {
            for (int i = 0; i < pieces.Count; i++)
            {
                PlayerPiece piece = pieces[i];
                if (piece.Player == plr && !piece.Finished)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Returns null when no piece matches plr and index.
        /// </summary>
        public PlayerPiece GetPiece(PlayerIndex plr, int index)
        {
            for (int i = 0; i < pieces.Count; i++)
            {
                PlayerPiece piece = pieces[i];
                if (piece.Player == plr && piece.PieceIndex == index)
                    return piece;
            }
            return null;
        }

        /// <summary>
        /// Treats leaving the grid as hitting a wall. Whenever this returns false, callers can step
        /// to the neighbouring cell and index arrays with it without a bounds check.
        /// </summary>
        public bool DoesHitWall(Point from, Direction dir)
        {
            // check for out of bounds
            Point to = PointUtil.Add(from, dir.ToPoint());
            if (to.X < 0 || to.Y < 0 || to.X >= Board.Width || to.Y >= Board.Height)
                return true;

            // check for walls
            bool[,] map_wp;
            // For Left and Up the wall index is the cell's own edge; for Right and Down it is the
            // next cell's edge. For example, moving Right from (3,5) reads wall_vert[4,5], the
            // same entry that moving Left from (4,5) reads, so walls block both ways.
            Point to_wp = from;
            switch (dir)
            {
                case Direction.Right: map_wp = wall_vert; to_wp.X++; break; // -->
                case Direction.Up: map_wp = wall_horiz; break; // |
                case Direction.Down: map_wp = wall_horiz; to_wp.Y++; break; // |
                // Left, and any value outside the four directions, falls through to the default
                // branch.
                case Direction.Left:
                default: map_wp = wall_vert; break; // -->
            }
            return map_wp[to_wp.X, to_wp.Y];
        }

        /// <summary>
        /// Returns the owner of the first piece at pos in list order, or null if the cell is empty.
        /// Finished pieces are checked like any other piece.
        /// </summary>
        public PlayerIndex? GetPlayerAt(Point pos)
        {
            for (int i = 0; i < pieces.Count; i++)
            {
                if (pieces[i].Position == pos)
                    return pieces[i].Player;
            }
            return null;
        }

        /// <summary>
        /// Clears dest_points, then collects the cells reachable in the directions cast from 0 to
        /// 3. Each cell appears only once.
        /// </summary>
        public void GetPieceDestinations(PlayerPiece piece, List<Point> dest_points)
        {
            Point start_pt = piece.Position;
            PlayerIndex plr = piece.Player;

            dest_points.Clear();
            for (int i = 0; i < 4; i++)
            {
                TestMoveDir(plr, start_pt, (Direction)i, dest_points);
            }
        }
        /// <summary>
        /// Each step lands on an empty cell or onto a piece. Landing on the player's own piece ends
        /// that path. Landing on an opponent piece turns into a jump that goes on in the same
        /// direction, over several opponents in a row if needed. When a wall or the edge sits right
        /// behind that opponent, both sideways cells beside it are tried instead. For example,
        /// moving Right from (2,2) with an opponent at (3,2) and a wall to its right yields the
        /// cells beside (3,2).
        /// </summary>
        private void TestMoveDir(PlayerIndex plr, Point from, Direction dir, List<Point> dest_points)
        {
            if (DoesHitWall(from, dir))
                return; // no move possible!

            // move in a straight line
            Point to = PointUtil.Add(from, dir.ToPoint());

            // check if position already has a player in it
            PlayerIndex? hit = GetPlayerAt(to);
            if (hit != null)
            {
                if (hit == plr)
                {
                    // we would bump ourselves!
                    return;
                }
                if (DoesHitWall(to, dir))
                {
                    // can't go further, so we first check the sides
                    Direction dir_left = dir.GetSide(false);
                    Direction dir_right = dir.GetSide(true);
                    TestMoveDir(plr, to, dir_left, dest_points);
                    TestMoveDir(plr, to, dir_right, dest_points);
                }
                else
                {
                    // hit someone, so we simply continue
                    TestMoveDir(plr, to, dir, dest_points);
                }
            }
            else
            {
                // Both sideways branches can reach the same cell, so duplicates are filtered out
                // here.
                if (!dest_points.Contains(to))
                    dest_points.Add(to);
            }
        }

        /// <summary>
        /// Scratch storage shared by both flood fills. Each fill clears them on entry, so one fill
        /// must not run inside the other.
        /// </summary>
        Stack<Point> m_testfill_todo = new Stack<Point>();
        int[,] m_testfill_table = new int[Width, Height];

        /// <summary>
        /// The table stores steps from the start plus one, so 0 means unvisited. Walls and the edge
        /// block movement; other pieces do not. The result is the smallest table value over the
        /// player's goal cells minus one. If no goal cell is reachable, the result is Width *
        /// Height - 1 = 120.
        /// </summary>
        public int DistanceToHorizLine(int dest_y, PlayerPiece piece)
        {
            m_testfill_todo.Clear();
            Array.Clear(m_testfill_table, 0, m_testfill_table.Length);
            Point start_pt = piece.Position;
            m_testfill_todo.Push(start_pt);
            m_testfill_table[start_pt.X, start_pt.Y] = 1;
            while (m_testfill_todo.Count > 0)
            {
                Point pt = m_testfill_todo.Pop();
                int t = m_testfill_table[pt.X, pt.Y];

                // try all directions
                for (int i = 0; i < 4; i++)
                {
                    Direction dir = (Direction)i;
                    if (DoesHitWall(pt, dir))
                        continue;
                    Point to_p = PointUtil.Add(pt, dir.ToPoint());
                    int tt = m_testfill_table[to_p.X, to_p.Y];
                    // Re-pushing a cell whenever a shorter path to it turns up is what makes the
                    // depth-first stack settle on shortest distances. For example, a cell stored
                    // as 7 that is reached again with t = 4 is rewritten to 5 and expanded again.
                    if (tt == 0 || t+1 < tt)
                    {
                        m_testfill_table[to_p.X, to_p.Y] = t + 1;
                        m_testfill_todo.Push(to_p);
                    }
                }
            }

            // find in destination what was the minimum
            // which is the end distance they're left at
            Point plr_goal; Point plr_step; int plr_piece_count;
            // The goal cells are plr_piece_count cells, starting at plr_goal and advancing by
            // plr_step each time.
            PlayerPiece.GetGoalPieces(piece.Player, out plr_goal, out plr_step, out plr_piece_count);
            int best_num = Width * Height;
            while (plr_piece_count -- > 0)
            {
                int curr_num = m_testfill_table[plr_goal.X, plr_goal.Y];
                if (curr_num > 0 && curr_num < best_num)
                {
                    best_num = curr_num;
                }
                plr_goal = PointUtil.Add(plr_goal, plr_step);
            }
            // A best goal value of 4 means the piece is 3 moves away.
            return best_num - 1;
        }

        /// <summary>
        /// Fills outward from all of the player's goal cells at once, marking each reachable cell
        /// with 1. It then requires every piece of that player to stand on a marked cell. Because
        /// walls block both ways, reaching a piece from the goals is the same as the piece reaching
        /// a goal. Pieces are not obstacles here.
        /// </summary>
        private bool CanPlayerComplete(PlayerIndex plr)
        {
            Point plr_goal; Point plr_step; int plr_piece_count;
            PlayerPiece.GetGoalPieces(plr, out plr_goal, out plr_step, out plr_piece_count);

            m_testfill_todo.Clear();
            Array.Clear(m_testfill_table, 0, m_testfill_table.Length);
            for (int i = 0; i < plr_piece_count; i++)
            {
                m_testfill_todo.Push(plr_goal);
                m_testfill_table[plr_goal.X, plr_goal.Y] = 1;
                PointUtil.Add(ref plr_goal, plr_step);
            }

            while (m_testfill_todo.Count > 0)
            {
                Point pt = m_testfill_todo.Pop();

                // try all directions
                for (int i = 0; i < 4; i++)
                {
                    Direction dir = (Direction)i;
                    if (DoesHitWall(pt, dir))
                        continue;
                    Point to_p = PointUtil.Add(pt, dir.ToPoint());
                    // A cell is marked only once, so each reachable cell is expanded at most once
                    // and the fill ends.
                    if (m_testfill_table[to_p.X, to_p.Y] == 0)
                    {
                        m_testfill_table[to_p.X, to_p.Y] = 1;
                        m_testfill_todo.Push(to_p);
                    }
                }
            }

            // find out if any pieces are not connected
            for (int i = 0; i < pieces.Count; i++)
            {
                PlayerPiece check = pieces[i];
                if (check.Player == plr)
                {
                    if (m_testfill_table[check.Position.X, check.Position.Y] == 0)
                        return false;
                }
            }

            return true;
        }
    }
}
