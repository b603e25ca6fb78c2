/*
 * Integer helpers for XNA Point that scale by a whole factor or add component-wise, each either
 * returning a new point or changing the caller's variable.
 */
using Microsoft.Xna.Framework;

namespace Melveren
{
	public static class PointUtil
	{
		public static Point Scale(Point pt, int val)
		{
			return new Point(pt.X * val, pt.Y * val);
		}

		/// <summary>
		/// Point is a struct, so only this ref overload changes the caller's value; the other
		/// returns a copy.
		/// </summary>
		public static void Scale(ref Point pt, int val)
		{
			pt.X *= val;
			pt.Y *= val;
		}

		public static Point Add(Point pt1, Point pt2)
		{
			return new Point(pt1.X + pt2.X, pt1.Y + pt2.Y);
		}

		public static void Add(ref Point pt1, Point pt2)
		{
			pt1.X += pt2.X;
			pt1.Y += pt2.Y;
		}
	}
}
