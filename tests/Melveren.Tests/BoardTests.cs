/*
 * Checks Board rules through its public fields and methods: where a button may step or jump, which
 * wall placements are refused, how a turned wall maps onto edges, and when players and the game
 * count as complete. Each test builds its own board, but the wall pieces are shared statics, so
 * each wall test calls Reset before it moves or turns one.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;

namespace Melveren.Tests
{
	public class BoardTests
	{
		static Board NewBoard(int players, int pieces)
		{
			var board = new Board();
			board.Init(players, pieces);
			return board;
		}

		/// <summary>
		/// Collects into a fresh list the cells that Board.GetPieceDestinations reports for one
		/// player's piece.
		/// </summary>
		static List<Point> Destinations(Board board, PlayerIndex plr, int index)
		{
			var dest = new List<Point>();
			board.GetPieceDestinations(board.GetPiece(plr, index), dest);
			return dest;
		}

		[Fact]
		public void ButtonStepsAndJumpsOverOtherButtons()
		{
			var board = NewBoard(2, 1);
			Assert.Equal(new Point(5, 10), board.GetPiece(PlayerIndex.One, 0).Position);
			// Strict equivalence ignores order but fails on any extra or missing cell.
			Assert.Equivalent(new[] { new Point(4, 10), new Point(5, 9), new Point(6, 10) },
				Destinations(board, PlayerIndex.One, 0), strict: true);

			// With player Two's button straight ahead at (5,9), the step becomes a jump to (5,8),
			// and the occupied cell drops out.
			board.GetPiece(PlayerIndex.Two, 0).Position = new Point(5, 9);
			var dest = Destinations(board, PlayerIndex.One, 0);
			Assert.Contains(new Point(5, 8), dest);
			Assert.DoesNotContain(new Point(5, 9), dest);
		}

		[Fact]
		public void JumpStoppedByWallOrEdgeSideSteps()
		{
			var board = NewBoard(2, 1);
			board.GetPiece(PlayerIndex.Two, 0).Position = new Point(5, 9);
			board.wall_horiz[5, 9] = true; // between (5,8) and (5,9)
			var dest = Destinations(board, PlayerIndex.One, 0);
			Assert.Contains(new Point(4, 9), dest);
			Assert.Contains(new Point(6, 9), dest);
			Assert.DoesNotContain(new Point(5, 8), dest);

			// The same jump is now blocked by the board's top edge instead of a wall, and the side
			// steps along row 0 must still appear.
			board.wall_horiz[5, 9] = false;
			board.GetPiece(PlayerIndex.One, 0).Position = new Point(5, 1);
			board.GetPiece(PlayerIndex.Two, 0).Position = new Point(5, 0);
			dest = Destinations(board, PlayerIndex.One, 0);
			Assert.Contains(new Point(4, 0), dest);
			Assert.Contains(new Point(6, 0), dest);
		}

		[Fact]
		public void OwnButtonBlocks()
		{
			var board = NewBoard(2, 2);
			// Player One's second button stands in front of the first, and the expected list has
			// neither a jump to (5,8) nor a forward step.
			board.GetPiece(PlayerIndex.One, 0).Position = new Point(5, 10);
			board.GetPiece(PlayerIndex.One, 1).Position = new Point(5, 9);
			Assert.Equivalent(new[] { new Point(4, 10), new Point(6, 10) },
				Destinations(board, PlayerIndex.One, 0), strict: true);
		}

		[Fact]
		public void OverlappingOrOffBoardWallIsRefused()
		{
			var board = NewBoard(2, 1);
			var wall = WallPiece.PieceStraight2;
			wall.Reset();
			Assert.True(wall.PlaceOnBoard(board));
			// The second placement of the same piece at the same spot overlaps the first.
			Assert.False(wall.PlaceOnBoard(board));

			wall.Position = new Point(0, 0); // its left half would stand at x = -1
			Assert.False(wall.ValidOnBoard(board));
		}

		[Fact]
		public void WallThatCutsAButtonOffIsRefusedAndLeavesTheBoard()
		{
			var board = NewBoard(2, 1);
			board.wall_vert[5, 10] = true;
			board.wall_vert[6, 10] = true;
			var wall = WallPiece.PieceStraight1;
			wall.Reset();
			wall.Position = new Point(6, 10); // closes the top of (5,10)
			Assert.False(wall.PlaceOnBoard(board));
			// A refused placement must leave no trace: the horizontal edge stays unset and the
			// button stays where it was.
			Assert.False(board.wall_horiz[5, 10]);
			Assert.Equal(new Point(5, 10), board.GetPiece(PlayerIndex.One, 0).Position);

			// As asserted below, placing at (6,9) sets wall_horiz[5,9], so this piece's edge lands
			// one column left of its Position.
			wall.Position = new Point(6, 9);
			Assert.True(wall.PlaceOnBoard(board));
			Assert.True(board.wall_horiz[5, 9]);
		}

		[Fact]
		public void TurnedWallLandsOnRotatedEdges()
		{
			var board = NewBoard(2, 1);
			var wall = WallPiece.PieceStraight2;
			wall.Reset();
			// With Angle set to 1, the piece must land on vertical edges only, and the horizontal
			// edges at [4,5] and [5,5] stay unset.
			wall.Angle = 1;
			Assert.True(wall.PlaceOnBoard(board));
			Assert.True(board.wall_vert[5, 4]);
			Assert.True(board.wall_vert[5, 5]);
			Assert.True(board.filled_intersection[5, 5]);
			Assert.False(board.wall_horiz[4, 5]);
			Assert.False(board.wall_horiz[5, 5]);
		}

		[Fact]
		public void PlayerAndGameCompletion()
		{
			var board = NewBoard(3, 1);
			board.GetPiece(PlayerIndex.One, 0).Position = new Point(2, 0);
			// Reaching (2,0) counts for player One, while player Two, still at its start, does
			// not.
			Assert.True(board.HasPlayerCompleted(PlayerIndex.One));
			Assert.False(board.HasPlayerCompleted(PlayerIndex.Two));
			Assert.False(board.HasGameCompleted);

			board.GetPiece(PlayerIndex.Three, 0).Position = new Point(10, 4);
			Assert.True(board.HasPlayerCompleted(PlayerIndex.Three));
			// With three players, the game counts as completed here although player Two has still
			// not finished.
			Assert.True(board.HasGameCompleted);
		}
	}

}
