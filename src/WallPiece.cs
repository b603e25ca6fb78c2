/*
 * Describes wall pieces as sets of unit wall segments on a grid of intersection points, rotates
 * them in quarter turns about a movable Position, and places them on a Board. Each shape lists
 * horizontal and vertical segments relative to its origin, and the constructor derives the joints
 * where segments meet. ValidOnBoard checks bounds, overlaps and a trial placement before
 * PlaceOnBoard writes the segments and joints into the board's arrays. DirectionUtil adds grid
 * offsets and perpendicular sides for Direction values.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Melveren
{
    public static class DirectionUtil
    {
        /// <summary>
        /// Y grows downward, so Up is (0,-1); any value outside the four cases falls back to the
        /// Left offset.
        /// </summary>
        public static Point ToPoint(this Direction dir)
        {
            switch(dir)
            {
            case Direction.Left:  return new Point(-1, 0);
            case Direction.Right: return new Point(+1, 0);
            case Direction.Up:    return new Point(0, -1);
            case Direction.Down:  return new Point(0, +1);
            }
            return new Point(-1, 0); //whatever
        }

        /// <summary>
        /// Returns a direction perpendicular to dir: true picks Up or Left, false picks Down or
        /// Right.
        /// </summary>
        public static Direction GetSide(this Direction dir, bool first_or_second)
        {
            switch(dir)
            {
            case Direction.Left:
            case Direction.Right:
                return first_or_second ? Direction.Up : Direction.Down;
            case Direction.Up:
            case Direction.Down:
                return first_or_second ? Direction.Left : Direction.Right;
            }
            return first_or_second ? Direction.Up : Direction.Down; //whatever
        }
    }

    public class WallPiece
    {
        /// <summary>
        /// A horizontal segment at (x,y) runs from point (x,y) to (x+1,y), and a vertical one runs
        /// from (x,y) to (x,y+1); offsets are relative to Position at angle 0.
        /// </summary>
        private Point[] m_horiz_walls;
        private Point[] m_vert_walls;
        /// <summary>
        /// Points shared by two or more segment ends; placement marks them in the board's
        /// filled_intersection array.
        /// </summary>
        private Point[] m_intersections;
        private int m_unique_angles;

        /// <summary>
        /// Quarter turns, always kept in 0..3 by the Angle setter; odd values swap horizontal and
        /// vertical segments.
        /// </summary>
        private int m_angle;

        public Point Position;

        public static WallPiece PieceStraight1;
        public static WallPiece PieceStraight2;
        public static WallPiece PieceStraight3;
        public static WallPiece PieceCorner;
        public static WallPiece PieceCross;
        public static WallPiece PieceS1;
        public static WallPiece PieceS2;
        public static WallPiece PieceL1;
        public static WallPiece PieceL2;

        public int UniqueAngles
        {
            get { return m_unique_angles; }
        }

        public int RotatedHorizWallCount
        {
            // A quarter turn makes horizontal segments vertical, so odd angles swap the two
            // counts.
            get { return ((m_angle & 1) == 0) ? m_horiz_walls.Length : m_vert_walls.Length; }
        }

        public int RotatedVertWallCount
        {
            get { return ((m_angle & 1) == 0) ? m_vert_walls.Length : m_horiz_walls.Length; }
        }

        public int HorizWallCount { get { return m_horiz_walls.Length; } }
        public int VertWallCount { get { return m_vert_walls.Length; } }
        public int IntersectionCount { get { return m_intersections.Length; } }

        public int Angle
        {
            get { return m_angle; }
            set
            {
                m_angle = value;
                // Wraps any integer into 0..3, e.g. -1 becomes 3 and 5 becomes 1.
                while(m_angle < 0)
                    m_angle += 4;
                while(m_angle >= 4)
                    m_angle -= 4;
            }
        }

        public bool CurrentPlaceIsValid;

        private WallPiece(Point[] horiz_walls, Point[] vert_walls, int unique_angles)
        {
            m_horiz_walls = horiz_walls;
            m_vert_walls = vert_walls;
            m_unique_angles = unique_angles;
            // Endpoint tally indexed with an offset of 5, so segment ends must lie within -5..+5
            // on each axis. Example: PieceCorner has horizontal (-1,0) with ends (-1,0),(0,0) and
            // vertical (0,0) with ends (0,0),(0,1). Point (0,0) is counted twice and becomes its
            // only intersection, while a single-segment piece gets none.
            var int_map = new byte[11,11]; //-5..+5, rows(x) then cols(y)
            foreach(var w in m_horiz_walls)
            {
                ++int_map[5+w.X, 5+w.Y];
                ++int_map[5+w.X+1, 5+w.Y];
            }
            foreach(var w in m_vert_walls)
            {
                ++int_map[5+w.X, 5+w.Y];
                ++int_map[5+w.X, 5+w.Y+1];
            }
            var ints = new List<Point>();
            for(int y = 0; y < int_map.GetLength(1); y++)
            {
                for(int x = 0; x < int_map.GetLength(0); x++)
                {
                    if(int_map[x,y] > 1)
                        ints.Add(new Point(x-5, y-5));
                }
            }
            m_intersections = ints.ToArray();
        }

        /// <summary>
        /// Takes the intersections as given instead of deriving them, and UniqueAngles stays 0.
        /// </summary>
        private WallPiece(Point[] horiz_walls, Point[] vert_walls, Point[] intersections)
        {
            m_horiz_walls = horiz_walls;
            m_vert_walls = vert_walls;
            m_intersections = intersections;
        }

        static WallPiece()
        {
            PieceStraight1 = new WallPiece(new Point[]{ new Point(-1,0) }, new Point[]{}, 2);
            PieceStraight2 = new WallPiece(new Point[]{ new Point(-1,0), new Point(0,0) }, new Point[]{}, 2);
            PieceStraight3 = new WallPiece(new Point[]{ new Point(-1,0), new Point(0,0), new Point(1,0) }, new Point[]{}, 3);
            PieceCorner    = new WallPiece(new Point[]{ new Point(-1,0) }, new Point[]{ new Point(0,0) }, 4);
            PieceCross     = new WallPiece(new Point[]{ new Point(-1,0), new Point(0,0) }, new Point[]{ new Point(0,-1), new Point(0,0) }, 1);
            PieceS1        = new WallPiece(new Point[]{ new Point(-1,0), new Point(0,1) }, new Point[]{ new Point(0,0) }, 2);
            PieceS2        = new WallPiece(new Point[]{ new Point(-1,1), new Point(0,0) }, new Point[]{ new Point(0,0) }, 2);
            PieceL1        = new WallPiece(new Point[]{ new Point(-1,1), new Point(0,1) }, new Point[]{ new Point(1,0) }, 4);
            PieceL2        = new WallPiece(new Point[]{ new Point(-1,1), new Point(0,1) }, new Point[]{ new Point(-1,0) }, 4);
        }

        public void Reset()
        {
            m_angle = 0;
            Position.X = 5;
            Position.Y = 5;
        }

        /// <summary>
        /// Clamps Position into 0..Board.Size inclusive on both axes.
        /// </summary>
        public void ValidatePosition()
        {
            if(Position.X < 0)
                Position.X = 0;
            if(Position.Y < 0)
                Position.Y = 0;
            if(Position.X > Board.Size)
                Position.X = Board.Size;
            if(Position.Y > Board.Size)
                Position.Y = Board.Size;
        }

        public Point GetOrigHorizWallPos(int idx)
        {
            return m_horiz_walls[idx];
        }

        public Point GetOrigVertWallPos(int idx)
        {
            return m_vert_walls[idx];
        }

        public Point GetOrigIntersectPos(int idx)
        {
            return m_intersections[idx];
        }

        public Point GetRotatedHorizWallPos(int idx)
        {
            // Rotation maps a point (x,y) to (-y,x), (-x,-y) or (y,-x) for angles 1 to 3. A
            // segment is keyed by its lower end, so the -1 terms move the key to the new lower end
            // after the turn. At angle 1, PieceCorner's vertical (0,0), with ends (0,0),(0,1),
            // turns into ends (0,0),(-1,0), giving horizontal (-1,0).
            var h = ((m_angle & 1) == 0) ? m_horiz_walls[idx] : m_vert_walls[idx];
            switch(m_angle)
            {
            case 0: return new Point(Position.X + h.X, Position.Y + h.Y);
            case 1: return new Point(Position.X - h.Y - 1, Position.Y + h.X);
            case 2: return new Point(Position.X - h.X - 1, Position.Y - h.Y);
            case 3: return new Point(Position.X + h.Y, Position.Y - h.X);
            }
            return new Point(Position.X + h.X, Position.Y + h.Y); //whatever
        }

        public Point GetRotatedVertWallPos(int idx)
        {
            // Same mapping for segments that end up vertical; here the -1 appears at angles 2 and
            // 3, where the segment's ends swap order along Y.
            var h = ((m_angle & 1) == 0) ? m_vert_walls[idx] : m_horiz_walls[idx];
            switch(m_angle)
            {
            case 0: return new Point(Position.X + h.X, Position.Y + h.Y);
            case 1: return new Point(Position.X - h.Y, Position.Y + h.X);
            case 2: return new Point(Position.X - h.X, Position.Y - h.Y - 1);
            case 3: return new Point(Position.X + h.Y, Position.Y - h.X - 1);
            }
            return new Point(Position.X + h.X, Position.Y + h.Y); //whatever
        }

        public Point GetRotatedIntersectPos(int idx)
        {
            // Intersections are single points, so they rotate with no endpoint shift.
            var h = m_intersections[idx];
            switch(m_angle)
            {
            case 0: return new Point(Position.X + h.X, Position.Y + h.Y);
            case 1: return new Point(Position.X - h.Y, Position.Y + h.X);
            case 2: return new Point(Position.X - h.X, Position.Y - h.Y);
            case 3: return new Point(Position.X + h.Y, Position.Y - h.X);
            }
            return new Point(Position.X + h.X, Position.Y + h.Y); //whatever
        }

        public bool ValidOnBoard(Board b)
        {
            // Horizontal segments need X below Board.Size because they reach X+1, while Y may
            // equal Board.Size; the vertical checks mirror this.
            for(int i = 0; i < RotatedHorizWallCount; i++)
            {
                var p = GetRotatedHorizWallPos(i);
                if(p.X < 0 || p.X >= Board.Size)
                    return false;
                if(p.Y < 0 || p.Y > Board.Size)
                    return false;
                if(b.wall_horiz[p.X, p.Y])
                    return false;
            }
            for(int i = 0; i < RotatedVertWallCount; i++)
            {
                var p = GetRotatedVertWallPos(i);
                if(p.X < 0 || p.X > Board.Size)
                    return false;
                if(p.Y < 0 || p.Y >= Board.Size)
                    return false;
                if(b.wall_vert[p.X, p.Y])
                    return false;
            }
            for(int i = 0; i < IntersectionCount; i++)
            {
                var p = GetRotatedIntersectPos(i);
                if(p.X < 0 || p.X > Board.Size)
                    return false;
                if(p.Y < 0 || p.Y > Board.Size)
                    return false;
                if(b.filled_intersection[p.X, p.Y])
                    return false;
            }
            // The bounds and overlap checks run first so that the trial placement stays inside the
            // arrays. The piece is then placed tentatively and CanBeCompleted is read. DoUndo
            // restores the board before returning in either case.
            b.SaveUndo();
            UncheckedPlaceOnBoard(b);
            var check = b.CanBeCompleted;
            b.DoUndo();
            if(!check)
                return false;
            return true;
        }

        public bool PlaceOnBoard(Board b)
        {
            if(!ValidOnBoard(b))
                return false;

            // ValidOnBoard undid its trial placement, so the piece is written again here.
            UncheckedPlaceOnBoard(b);

            return true;
        }

        /// <summary>
        /// Performs no checks; callers must already have passed the ValidOnBoard bounds tests.
        /// </summary>
        private void UncheckedPlaceOnBoard(Board b)
        {
            for(int i = 0; i < RotatedHorizWallCount; i++)
            {
                var p = GetRotatedHorizWallPos(i);
                b.wall_horiz[p.X, p.Y] = true;
            }
            for(int i = 0; i < RotatedVertWallCount; i++)
            {
                var p = GetRotatedVertWallPos(i);
                b.wall_vert[p.X, p.Y] = true;
            }
            for(int i = 0; i < IntersectionCount; i++)
            {
                var p = GetRotatedIntersectPos(i);
                b.filled_intersection[p.X, p.Y] = true;
            }
        }
    }
}
