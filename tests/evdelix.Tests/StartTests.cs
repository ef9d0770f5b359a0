/*
 * Checks that startup restores state and that closing saves it. It writes a playlist naming two
 * generated WAV files around a path that does not exist, plus an empty settings file, then starts
 * the app. It reads the rewritten settings file and the grid cells through app.Ui. It then closes
 * the main window and expects the saved playlist to list only the two existing files.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace evdelix.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartRestoresTheSavedPlaylistAndClosingSavesIt()
        {
            string dir = App.NewDir();
            string first = App.Wav(dir, "a.wav", "Alpha", "First", 3);
            string second = App.Wav(dir, "b.wav", "Beta", "Second", 62);
            File.WriteAllLines(Path.Combine(dir, "playlist.txt"), new[] { first, Path.Combine(dir, "removed.wav"), second });
            // An empty settings file, as an interrupted write leaves it, gives the defaults.
            File.WriteAllText(Path.Combine(dir, "settings.txt"), "");
            using App app = App.Start(dir);

            Assert.Equal("0000001", File.ReadAllLines(Path.Combine(dir, "settings.txt"))[0]);
            // Only two rows are expected, so the missing removed.wav entry never reaches the grid.
            Assert.Equal(new[] { "Alpha - First", "00:00:02", "Beta - Second", "00:01:01" }, app.Ui(() => new[] {
                Playlist.playList.Rows[0].Cells[3].Value.ToString(), Playlist.playList.Rows[0].Cells[4].Value.ToString(),
                Playlist.playList.Rows[1].Cells[3].Value.ToString(), Playlist.playList.Rows[1].Cells[4].Value.ToString() }));
            Assert.Equal("2 tracks in playlist , total time: 00:01:04", app.Ui(() => MainWindow.MW.plInfo.Text));

            app.Ui(() => MainWindow.MW.Close());
            // The app must have fully ended before the playlist file is read back.
            Assert.True(app.Ended());
            Assert.Equal(new[] { first, second }, File.ReadAllLines(Path.Combine(dir, "playlist.txt")));
        }
    }
}
