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
            using App app = App.Start(dir);

            Assert.True(File.Exists(Path.Combine(dir, "settings.txt")));
            Assert.Equal(new[] { "Alpha - First", "00:00:02", "Beta - Second", "00:01:01" }, app.Ui(() => new[] {
                Playlist.playList.Rows[0].Cells[3].Value.ToString(), Playlist.playList.Rows[0].Cells[4].Value.ToString(),
                Playlist.playList.Rows[1].Cells[3].Value.ToString(), Playlist.playList.Rows[1].Cells[4].Value.ToString() }));
            Assert.Equal("2 tracks in playlist , total time: 00:01:04", app.Ui(() => MainWindow.MW.plInfo.Text));

            app.Ui(() => MainWindow.MW.Close());
            Assert.True(app.Ended());
            Assert.Equal(new[] { first, second }, File.ReadAllLines(Path.Combine(dir, "playlist.txt")));
        }
    }
}
