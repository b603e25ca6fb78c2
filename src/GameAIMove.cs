using Microsoft.Xna.Framework;

namespace Melveren.UI
{
    public struct GameAIMove
    {
        public PlayerIndex player;
        public int index; // piece index, or wall index when wall_instead_of_piece
        public Point position;
        public bool wall_instead_of_piece;
        public int angle;
    }
}
