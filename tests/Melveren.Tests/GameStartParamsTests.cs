/*
 * Saves and loads GameStartParams through a StorageDevice rooted in a fresh temporary folder,
 * first checking that loading with no save keeps the defaults.
 */
using System.IO;
using Microsoft.Xna.Framework.Storage;
using Melveren.UI;
using Xunit;

namespace Melveren.Tests
{
	public class GameStartParamsTests
	{
		[Fact]
		public void SavedSetupIsLoadedOnNextOpenAndMissingSaveLeavesDefaults()
		{
			// A random folder name keeps each run's save apart from any other.
			string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(root);
			var dev = new StorageDevice(root);

			var loaded = new GameStartParams();
			loaded.TryLoad(dev);
			Assert.False(loaded.has_computer_ai);
			Assert.Equal(2, loaded.players);
			Assert.Equal(new[] { 0, 10, 0, 5, 0, 0, 0, 0, 0 }, loaded.piece_counts);

			var saved = new GameStartParams();
			saved.has_computer_ai = true;
			saved.players = 3;
			saved.pieces_per_player = 2;
			saved.piece_counts[8] = 7;
			saved.Save(dev);

			// A new instance is used, so the asserts can only pass on values read back from the
			// save.
			loaded = new GameStartParams();
			loaded.TryLoad(dev);
			Assert.True(loaded.has_computer_ai);
			Assert.Equal(3, loaded.players);
			Assert.Equal(2, loaded.pieces_per_player);
			Assert.Equal(saved.piece_counts, loaded.piece_counts);
			Directory.Delete(root, true);
		}
	}
}
