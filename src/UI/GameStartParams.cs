/*
 * Holds the settings for a new game and persists them as a binary save.dat in the "Melveren"
 * storage container. TryLoad and Save use the same field order: the AI flag, players,
 * pieces_per_player, then every piece_counts entry. Any error is printed to the console and
 * otherwise ignored.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.IO;

namespace Melveren.UI
{
	public class GameStartParams
	{
		// Persistent data
		public bool has_computer_ai;

		public int players = 2;
		public int pieces_per_player = 1;

		/// <summary>
		/// Starting count per wall type, one entry per wall kind; by default only indices 1 and 3
		/// are non-zero.
		/// </summary>
		public int[] piece_counts = new int[9];

		public GameStartParams()
		{
			piece_counts[1] = 10; // normal 1x4 blocks in the game
			piece_counts[3] = 5; // normal blocks available at the start of the game
		}

		public void TryLoad(StorageDevice dev)
		{
			// Without a connected device the defaults stay in place.
			if (dev == null || !dev.IsConnected)
				return;

			try
			{
				using (StorageContainer container = dev.OpenContainer("Melveren"))
				{
					string file = Path.Combine(container.Path, "save.dat");
					// A truncated file throws partway through, leaving the fields read so far
					// overwritten and the rest at their previous values.
					using (var fh = new BinaryReader(File.Open(file, FileMode.Open)))
					{
						has_computer_ai = fh.ReadBoolean();
						players = fh.ReadInt32();
						pieces_per_player = fh.ReadInt32();
						for (int i = 0; i < piece_counts.Length; i++)
							piece_counts[i] = fh.ReadInt32();
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("Error loading:\n{0}", e);
			}
		}

		public void Save(StorageDevice dev)
		{
			if (dev == null || !dev.IsConnected)
				return;

			try
			{
				using (StorageContainer container = dev.OpenContainer("Melveren"))
				{
					string file = Path.Combine(container.Path, "save.dat");
					// FileMode.Create replaces any existing save.
					using (var fh = new BinaryWriter(File.Open(file, FileMode.Create)))
					{
						fh.Write(has_computer_ai);
						fh.Write(players);
						fh.Write(pieces_per_player);
						for (int i = 0; i < piece_counts.Length; i++)
							fh.Write(piece_counts[i]);
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("Error saving:\n{0}", e);
			}
		}

	}
}
