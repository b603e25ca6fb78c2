/*
 * Runs the computer player through whole turns on a real Board and checks the move it applies:
 * either a button step drawn from the legal destinations or a wall taken from that player's own
 * inventory. Each turn is started, polled until it is done, and only then applied.
 */
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Melveren.UI;
using Xunit;

// The wall pieces are shared statics that the computer turns and moves as it searches
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Melveren.Tests
{
	public class GameAITests
	{
		static PlayerInventory[] Inventories(int players, GameStartParams start_params)
		{
			var inv = new PlayerInventory[players];
			for (int i = 0; i < players; i++)
				inv[i] = new PlayerInventory((PlayerIndex)i, start_params);
			return inv;
		}

		/// <summary>
		/// DoFinalMove comes only after AIDone reports true; the loop polls every 10 ms and has no
		/// timeout.
		/// </summary>
		static void RunTurn(GameAI ai, PlayerIndex plr, PlayerInventory[] inv)
		{
			ai.StartAI(plr, inv);
			while (!ai.AIDone())
				Thread.Sleep(10);
			ai.DoFinalMove();
		}

		[Fact]
		public void ComputerMovesItsButtonToALegalCell()
		{
			var board = new Board();
			board.Init(2, 1);
			var start_params = new GameStartParams();
			start_params.piece_counts = new int[9]; // no walls: a button must move
			var legal = new List<Point>();
			// The legal cells are gathered before the turn, because the computer's move changes
			// the board.
			board.GetPieceDestinations(board.GetPiece(PlayerIndex.Two, 0), legal);

			RunTurn(new GameAI(board), PlayerIndex.Two, Inventories(2, start_params));

			Assert.Contains(board.GetPiece(PlayerIndex.Two, 0).Position, legal);
			Assert.Equal(new Point(5, 10), board.GetPiece(PlayerIndex.One, 0).Position);
		}

		[Fact]
		public void ComputerWallComesFromItsInventory()
		{
			// Player 2 has finished, so only walls are left to it
			var board = new Board();
			board.Init(3, 1);
			board.GetPiece(PlayerIndex.Two, 0).Position = new Point(3, 10);
			// This edge is set beforehand, so a count above one proves that the computer added a
			// wall.
			board.wall_horiz[5, 5] = true;
			var inv = Inventories(3, new GameStartParams());

			RunTurn(new GameAI(board), PlayerIndex.Two, inv);

			int walls = 0;
			foreach (bool w in board.wall_horiz) if (w) walls++;
			foreach (bool w in board.wall_vert) if (w) walls++;
			Assert.True(walls > 1);
			Assert.True(board.CanBeCompleted);
			int[] counts = inv[1].PieceCount;
			// The defaults give 10 walls of kind 1 and 5 of kind 3, so one wall spent leaves 14,
			// while player One keeps all 15.
			Assert.Equal(10 + 5 - 1, counts[1] + counts[3]);
			Assert.Equal(15, inv[0].PieceCount[1] + inv[0].PieceCount[3]);
		}
	}
}
