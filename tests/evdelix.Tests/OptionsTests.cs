using System.IO;
using Xunit;

namespace evdelix.Tests
{
    public class OptionsTests
    {
        [Fact]
        public void ClosingWhilePlayingStopsSavesBothFilesAndEndsTheRun()
        {
            App app = App.StartWith(30);
            app.Ui(() => PlayPause.playPauseRelease());
            Assert.True(app.WaitFor(() => Player.track != null && !MainBgWorker.mainBgWorker.IsBusy));
            File.Delete(Path.Combine(app.Dir, "playlist.txt"));
            File.Delete(Path.Combine(app.Dir, "settings.txt"));
            app.Ui(() => MainWindow.MW.Close());

            Assert.True(app.Ended());
            Assert.Equal(new[] { Path.Combine(app.Dir, "song0.wav") }, File.ReadAllLines(Path.Combine(app.Dir, "playlist.txt")));
            Assert.Equal("0000001", File.ReadAllLines(Path.Combine(app.Dir, "settings.txt"))[0]);
        }

        [Fact]
        public void HideAndShowPlaylistSetTheWidthAndTheSavedFlag()
        {
            App app = App.StartWith(1);
            app.Ui(() => TopMenu.togglePlaylist_Scenario());
            Assert.True(app.WaitFor(() => !MainWindow.playlist_animating && !Playlist.playlistBgWkr.IsBusy));
            Assert.Equal("False False Show playlist", app.Ui(() => (MainWindow.MW.Width == MainWindow.noPlaylistWinWidth ? "" : "wrong width ")
                + Program.settings[6] + " " + Playlist.playList.Visible + " " + TopMenu.togglePlaylistToolStripMenuItem.Text));
            Assert.Equal("0000000", File.ReadAllLines(Path.Combine(app.Dir, "settings.txt"))[0]);

            app.Ui(() => TopMenu.togglePlaylist_Scenario());
            Assert.True(app.WaitFor(() => !MainWindow.playlist_animating && !Playlist.playlistBgWkr.IsBusy));
            Assert.Equal("True True True", app.Ui(() => (MainWindow.MW.Width == MainWindow.withPlaylistWinWidth ? "" : "wrong width ")
                + Program.settings[6] + " " + Playlist.playList.Visible + " " + MainWindow.MW.plInfo.Visible));
            Assert.Equal("0000001", File.ReadAllLines(Path.Combine(app.Dir, "settings.txt"))[0]);
        }

        [Fact]
        public void AnOptionsCheckIsSavedAndBackAfterARestart()
        {
            App app = App.StartWith();
            app.Ui(() => TopMenu.pauseOnMinimize.PerformClick());
            Assert.Equal("0010001", File.ReadAllLines(Path.Combine(app.Dir, "settings.txt"))[0]);
            app.Ui(() => MainWindow.MW.Close());
            Assert.True(app.Ended());

            Assert.Equal("True False", App.Start(app.Dir).Ui(() => TopMenu.pauseOnMinimize.Checked + " " + TopMenu.minimizeToSystemTrayToolStripMenuItem.Checked));
        }
    }
}
