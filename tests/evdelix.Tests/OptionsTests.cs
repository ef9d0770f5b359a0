/*
 * Exercise closing, the tray trip, the playlist toggle, saved options, the info dialogs and the
 * debug output. Each test runs against a freshly started instance and reads back settings.txt and
 * playlist.txt to see what was saved. The first line of settings.txt holds one digit per flag;
 * these tests read the third as pause-on-minimize and the last as the playlist-shown flag.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace evdelix.Tests
{
    public class OptionsTests
    {
        [Fact]
        public void ClosingWhilePlayingStopsSavesBothFilesAndEndsTheRun()
        {
            using App app = App.StartWith(30);
            app.Ui(() => PlayPause.playPauseRelease());
            Assert.True(app.WaitFor(() => Player.track != null && !MainBgWorker.mainBgWorker.IsBusy));
            // Both files are deleted first, so the checks after Close can only see what closing
            // itself wrote.
            File.Delete(Path.Combine(app.Dir, "playlist.txt"));
            File.Delete(Path.Combine(app.Dir, "settings.txt"));
            app.Ui(() => MainWindow.MW.Close());

            Assert.True(app.Ended());
            // The playlist file holds one full path per row.
            Assert.Equal(new[] { Path.Combine(app.Dir, "song0.wav") }, File.ReadAllLines(Path.Combine(app.Dir, "playlist.txt")));
            Assert.Equal("0000001", File.ReadAllLines(Path.Combine(app.Dir, "settings.txt"))[0]);
        }

        [Fact]
        public void ATripToTheTrayAndBackKeepsThePlaylist()
        {
            using App app = App.StartWith(1, 1, 1);
            // Xvfb has no window manager to minimize the window and no tray to click: the steps
            // of the minimize handler are taken, and the icon's click handler is called.
            app.Ui(() => { MainWindow.MW.ShowInTaskbar = false; MainWindow.MW.systemTray.Visible = true; });
            System.Threading.Thread.Sleep(1000);
            // The handler is private, so reflection reaches it, passing null for the sender and
            // the arguments. The sleeps on either side give the queued UI work time to run.
            app.Ui(() => typeof(MainWindow).GetMethod("systemTray_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(MainWindow.MW, new object[] { null, null }));
            System.Threading.Thread.Sleep(1000);

            Assert.True(app.WaitFor(() => !MainBgWorker.mainBgWorker.IsBusy && MainWindow.MW.ShowInTaskbar));
            Assert.Equal(3, app.Ui(() => Playlist.playList.Rows.Count));
        }

        [Fact]
        public void HideAndShowPlaylistSetTheWidthAndTheSavedFlag()
        {
            using App app = App.StartWith(1);
            app.Ui(() => TopMenu.togglePlaylist_Scenario());
            // Mono without a window manager reports the bounds late, which can stop the animation
            // short of the width it aims at: the width is checked for its side only.
            Assert.True(app.WaitFor(() => !MainWindow.playlist_animating && !Playlist.playlistBgWkr.IsBusy), app.Ui(() => MainWindow.MW.Bounds.ToString()));
            // Comparing with the midpoint of the two window widths tells the hidden state from the
            // shown one without needing the exact width.
            Assert.True(app.Ui(() => MainWindow.MW.Width < (MainWindow.noPlaylistWinWidth + MainWindow.withPlaylistWinWidth) / 2));
            Assert.Equal("False False Show playlist", app.Ui(() => Program.settings[(int)DictKeys.WinShown] + " " + Playlist.playList.Visible + " " + TopMenu.togglePlaylistToolStripMenuItem.Text));
            // Hiding turns the last digit to 0; showing sets it back to 1 below.
            Assert.Equal("0000000", File.ReadAllLines(Path.Combine(app.Dir, "settings.txt"))[0]);

            app.Ui(() => TopMenu.togglePlaylist_Scenario());
            Assert.True(app.WaitFor(() => !MainWindow.playlist_animating && !Playlist.playlistBgWkr.IsBusy), app.Ui(() => MainWindow.MW.Bounds.ToString()));
            Assert.True(app.Ui(() => MainWindow.MW.Width > (MainWindow.noPlaylistWinWidth + MainWindow.withPlaylistWinWidth) / 2));
            Assert.Equal("True True True", app.Ui(() => Program.settings[(int)DictKeys.WinShown] + " " + Playlist.playList.Visible + " " + MainWindow.MW.plInfo.Visible));
            Assert.Equal("0000001", File.ReadAllLines(Path.Combine(app.Dir, "settings.txt"))[0]);
        }

        [Fact]
        public void AnOptionsCheckIsSavedAndBackAfterARestart()
        {
            using App app = App.StartWith();
            app.Ui(() => TopMenu.pauseOnMinimize.PerformClick());
            // Of the fresh default 0000001, only the third digit changes.
            Assert.Equal("0010001", File.ReadAllLines(Path.Combine(app.Dir, "settings.txt"))[0]);
            app.Ui(() => MainWindow.MW.Close());
            Assert.True(app.Ended());

            using App again = App.Start(app.Dir);
            Assert.Equal("True False", again.Ui(() => TopMenu.pauseOnMinimize.Checked + " " + TopMenu.minimizeToSystemTrayToolStripMenuItem.Checked));
        }

        [Fact]
        public void InfoWindowsOpenAndCloseWithEscape()
        {
            using App app = App.StartWith();
            // BeginInvoke queues the dialog, so the Ui call returns before ShowDialog blocks. The
            // test can then wait for the dialog and send the key.
            app.Ui(() => { MainWindow.MW.BeginInvoke(new System.Action(ShortcutKeysWindow.showWindow)); });
            app.WaitForDialog();
            App.Xdo("key Escape");
            Assert.True(app.WaitFor(() => !Application.OpenForms.Cast<Form>().Any(form => form.Modal)));
            app.Ui(() => { MainWindow.MW.BeginInvoke(new System.Action(TopMenu.aboutToolStripMenuItem.PerformClick)); });
            app.WaitForDialog();
            Assert.True(app.Ui(() => AboutWindow.AW.Visible));
            App.Xdo("key Escape");
            // The about window is checked through its Visible flag, not through the list of open
            // modal forms.
            Assert.True(app.WaitFor(() => !AboutWindow.AW.Visible));
        }

        [Fact]
        public void DebugKeysPrintTheirBlocks()
        {
            using App app = App.StartWith(1);
            // The keys come to the window's KeyDown, as a key press raises it.
            Assert.Equal(new[] { "WINDOW SETTINGS:", "PROGRAM SETTINGS:", "PLAYLIST SETTINGS:", "LISTS:" }, app.Ui(() => new[] { Keys.F5, Keys.F6, Keys.F7, Keys.F8 }.Select(key => {
                StringWriter printed = new StringWriter();
                // Console output goes to a fresh writer for each key, so the first line read is
                // that key's block heading.
                System.Console.SetOut(printed);
                // OnKeyDown is protected, so reflection calls it on the main window to raise
                // KeyDown without a real key press.
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(MainWindow.MW, new object[] { new KeyEventArgs(key) });
                return printed.ToString().Split('\n')[0];
            }).ToArray()));
        }
    }
}
