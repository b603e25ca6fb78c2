/*
 * Stores one snapshot of a Board, which Board uses for its undo: each piece's position in list
 * order, plus copies of the three wall arrays. CopyTo matches positions by index, so it expects
 * the board's piece list to be at least as long as, and in the same order as, when the snapshot
 * was taken. No other piece state is kept.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;

namespace Melveren
{
    public class BoardState
    {
        /// <summary>
        /// Holds positions only, indexed like Board.pieces.
        /// </summary>
        List<Point> m_pieces = new List<Point>(); // can be 16
        bool[,] m_wall_horiz = new bool[Board.Width, Board.Height + 1];
        bool[,] m_wall_vert = new bool[Board.Width + 1, Board.Height];
        // 1 per intersection
        bool[,] m_filled_intersection = new bool[Board.Width + 1, Board.Height + 1];

        public void CopyFrom(Board b)
        {
            m_pieces.Clear();
            List<PlayerPiece> list = b.pieces;
            for (int i = 0; i < list.Count; i++)
            {
                m_pieces.Add(list[i].Position);
            }
            // Array.Copy treats two-dimensional arrays as flat, so with matching dimensions
            // copying Length elements copies every entry.
            Array.Copy(b.wall_horiz, m_wall_horiz, m_wall_horiz.Length);
            Array.Copy(b.wall_vert, m_wall_vert, m_wall_vert.Length);
            Array.Copy(b.filled_intersection, m_filled_intersection, m_filled_intersection.Length);
        }

        public void CopyFrom(BoardState b)
        {
            m_pieces.Clear();
            for (int i = 0; i < b.m_pieces.Count; i++)
            {
                m_pieces.Add(b.m_pieces[i]);
            }
            Array.Copy(b.m_wall_horiz, m_wall_horiz, m_wall_horiz.Length);
            Array.Copy(b.m_wall_vert, m_wall_vert, m_wall_vert.Length);
            Array.Copy(b.m_filled_intersection, m_filled_intersection, m_filled_intersection.Length);
        }

        public void CopyTo(Board b)
        {
            for (int i = 0; i < m_pieces.Count; i++)
            {
                // Board pieces beyond the snapshot's count keep their current positions.
                b.pieces[i].Position = m_pieces[i];
            }
            Array.Copy(m_wall_horiz, b.wall_horiz, m_wall_horiz.Length);
            Array.Copy(m_wall_vert, b.wall_vert, m_wall_vert.Length);
            Array.Copy(m_filled_intersection, b.filled_intersection, m_filled_intersection.Length);
        }
    }
}
