/*
 * Holds one player's piece supply and placement cursor, built from the game's start parameters.
 */
using Microsoft.Xna.Framework;

namespace Melveren.UI
{
    public class PlayerInventory
    {
        public PlayerIndex Index;
        public int[] PieceCount;
        public int PieceAngle;
        public Point PiecePosition;
        public GamePieces ActivePiece = GamePieces.Button1;
        public int FinishPosition;

        public PlayerInventory(PlayerIndex index, GameStartParams start_params)
        {
            Index = index;
            PieceCount = new int[9];
            PieceAngle = 0;
            // Integer division centres the cursor, so a board size of 9 gives the point 4, 4.
            PiecePosition.X = Board.Size/2;
            PiecePosition.Y = Board.Size/2;
            FinishPosition = -1;
            // Copies the first nine counts into a new array, so start_params must supply at least
            // nine.
            for(int i = 0; i < PieceCount.Length; i++)
                PieceCount[i] = start_params.piece_counts[i];
        }
    }
}
