/*
 * Checks how VariationList reads and writes settings.txt in the working directory. The stored game
 * number decides which variations CreateVariationsByGameNumber builds. A missing file, or one with
 * no number, gives game 1. The constructor creates a fresh temp folder and makes it current, and
 * Dispose switches back and deletes it, so every test starts with no settings.txt. The current
 * directory is process-wide state, so these tests depend on nothing else changing it while they
 * run.
 */
using System;
using System.IO;
using TacticsLib;
using Xunit;

namespace TacticsLib.Tests
{
    /// <summary>
    /// settings.txt, which holds the level that New Game starts, is read from the working
    /// directory; each test runs in an empty folder of its own.
    /// </summary>
    public class GameSettingsTests : IDisposable
    {
        /// <summary>
        /// Captured as a field initializer, which runs before the constructor changes the
        /// directory, so Dispose can restore the directory the run started in.
        /// </summary>
        private readonly string mOldDir = Directory.GetCurrentDirectory();
        /// <summary>
        /// The "N" format writes the Guid as 32 hex digits without hyphens, so each test instance
        /// gets its own folder.
        /// </summary>
        private readonly string mDir = Path.Combine(Path.GetTempPath(), "tactics-" + Guid.NewGuid().ToString("N"));

        public GameSettingsTests()
        {
            Directory.CreateDirectory(mDir);
            Directory.SetCurrentDirectory(mDir);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(mOldDir);
            // Switching back first means the folder is no longer the working directory when it is
            // deleted, recursively, together with any settings.txt written.
            Directory.Delete(mDir, true);
        }

        [Fact]
        public void NewGameWithoutSettingsStartsTheFirstTutorialWithTheCommandButtonsHidden()
        {
            // With no file present, the game number is 1. Game 1's variations include NO_REPAIR,
            // which is the hidden-buttons case the test name refers to.
            Assert.Equal(1, VariationList.GetGameNumber());
            var variations = VariationList.CreateVariationsByGameNumber();
            Assert.NotNull(variations.GetType(VariationItem.VType.NO_REPAIR));
        }

        [Fact]
        public void ResetToStandardGameIsWhatTheNextNewGameReads()
        {
            // As MainWindow.ResetToGameNumber does it.
            var vl = new VariationList();
            // Reading first loads whatever is stored before the number is overwritten, so the
            // write starts from the current settings.
            vl.ReadGameSettings();
            vl.GameNumberValue = 5;
            // WriteGameSettings reports success with true. The static readers below then see the
            // written file.
            Assert.True(vl.WriteGameSettings());

            Assert.Equal(5, VariationList.GetGameNumber());
            // Game 5, the standard game, builds an empty variation list.
            Assert.Equal(0, VariationList.CreateVariationsByGameNumber().GetCount());
        }

        [Fact]
        public void FinishingALevelAdvancesTheStoredGameNumber()
        {
            // The test expects the two '#' lines to be skipped and the number to come from the "2"
            // line.
            File.WriteAllLines("settings.txt", new[] { "# a note", "# another", "2" });
            var variations = VariationList.CreateVariationsByGameNumber();
            Assert.Equal(2, variations.GameNumberValue);
            // Game 2 has no NO_REPAIR variation, unlike game 1.
            Assert.Null(variations.GetType(VariationItem.VType.NO_REPAIR));

            // As MainWindow.EndTurnState does it at the end of a level.
            variations.GameNumberValue++;
            variations.WriteGameSettings();
            // The incremented value, 3, is read back through the static reader, not the instance.
            Assert.Equal(3, VariationList.GetGameNumber());
        }

        [Fact]
        public void ASettingThatIsNoNumberFallsBackToTheFirstTutorial()
        {
            File.WriteAllLines("settings.txt", new[] { "# note", "level two" });
            // "level two" does not parse as a number, so the reader falls back to 1 instead of
            // failing.
            Assert.Equal(1, VariationList.GetGameNumber());
        }
    }
}
