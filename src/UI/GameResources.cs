/*
 * Creates a new Board and a BoardVisualizer tied to that board and the given Resources, and
 * exposes both as public fields.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Melveren
{
	public class GameResources
	{
		public Board board;
		public BoardVisualizer board_vis;

		public GameResources(Resources res)
		{
			board = new Board();
			board_vis = new BoardVisualizer(board, res);
		}
	}
}
