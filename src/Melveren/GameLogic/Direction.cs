/*
 * Four directions, Left, Right, Up and Down, with implicit values 0 to 3.
 */
namespace Melveren
{
    public enum Direction
    {
        Left,
        Right,
        Up,
        Down,
    }
}
