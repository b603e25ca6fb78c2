namespace Melveren.UI
{
	// 0-8 are the walls in GamePage.WallPieces order, the rest are the
	// player's buttons (piece index = value - Button1)
	public enum GamePieces
	{
		Straight1,
		Straight2,
		Straight3,
		Corner,
		Cross,
		S1,
		S2,
		L1,
		L2,
		Button1,
		Button2,
		Button3,
		Button4,
		Button5,
		Button6,
		Button7,
		Button8,
		Button9,
	}
}
