using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace evdelix.Tests
{
    public class PlaylistTests
    {
        private static string Rows()
        {
            return string.Join(" ", Playlist.playList.Rows.Cast<DataGridViewRow>().Select(row => row.Cells[2].Value + row.Cells[3].Value.ToString().Substring(6, 1)));
        }

        [Fact]
        public void CtrlDownMovesTheSelectedRowsOneDownAndRenumbers()
        {
            using App app = App.StartWith(1, 1, 1, 1);
            app.Ui(() => { Playlist.focusOnPlayList(0); Playlist.playList.Rows[1].Selected = true; });
            Assert.Equal("0 1", app.Ui(() => string.Join(" ", Playlist.mySelectedRows)));
            app.Ui(() => Playlist.ctrlDown_CtrlUp_Scenario(new KeyEventArgs(Keys.Control | Keys.Down)));

            Assert.True(app.WaitFor(() => !Playlist.playlistBgWkr.IsBusy && Playlist.rowGrabbed == -1 && Playlist.playList.Rows[0].Cells[0].Value.ToString() == "2"));
            Assert.Equal("1.2 2.0 3.1 4.3", app.Ui(() => Rows()));
            Assert.Equal("1 2", app.Ui(() => string.Join(" ", Playlist.mySelectedRows.OrderBy(i => i))));
        }

        [Fact]
        public void DeleteKeepsThePlayingSongMarkedAndItsIndexRight()
        {
            using App app = App.StartWith(30, 30, 30);
            app.Ui(() => { Playlist.focusOnPlayList(2); PlayPause.playPauseRelease(); });
            Assert.True(app.WaitFor(() => Player.currentlyPlaying == 2 && !MainBgWorker.mainBgWorker.IsBusy));
            app.Ui(() => { Playlist.focusOnPlayList(0); Playlist.playlistBgWkr.RunWorkerAsync(new object[] { "delete" }); });

            Assert.True(app.WaitFor(() => !Playlist.playlistBgWkr.IsBusy && Playlist.playList.Rows.Count == 2));
            Assert.Equal("1.1 2.2", app.Ui(() => Rows()));
            Assert.Equal("1 True 2 tracks in playlist , total time: 00:00:59", app.Ui(() => Player.currentlyPlaying + " "
                + (Playlist.playList.Rows[1].DefaultCellStyle.ForeColor == Playlist.songPlayingTextColor && Playlist.playList.Rows[0].DefaultCellStyle.ForeColor != Playlist.songPlayingTextColor)
                + " " + MainWindow.MW.plInfo.Text));
        }

        [Fact]
        public void MenuItemsAreDisabledByTheRules()
        {
            using App app = App.StartWith(1, 1, 1);
            // Display positions: 0 Move to top, 1 Move up, 2 Rename, 4 Select all, 8 Move down, 9 Move to bottom.
            Assert.Equal("0 1|8 9|0 1 8 9 4|2", app.Ui(() => {
                Playlist.focusOnPlayList(0);
                string first = string.Join(" ", PlMenu.getPlMenuItemsToDisable(0));
                Playlist.focusOnPlayList(2);
                string last = string.Join(" ", PlMenu.getPlMenuItemsToDisable(2));
                Playlist.selectAllRows();
                string all = string.Join(" ", PlMenu.getPlMenuItemsToDisable(2));
                Playlist.focusOnPlayList(1);
                Player.currentlyPlaying = 1;
                return first + "|" + last + "|" + all + "|" + string.Join(" ", PlMenu.getPlMenuItemsToDisable(1));
            }));
        }

        [Fact]
        public void SortByLengthOrdersTheRowsAgainReversesAndTheSavedPlaylistFollows()
        {
            using App app = App.StartWith(1, 3, 2);
            app.Ui(() => TopMenu.byLengthToolStripMenuItem_Click(null, null));
            Assert.Equal("1.0 2.2 3.1", app.Ui(() => Rows()));
            app.Ui(() => TopMenu.byLengthToolStripMenuItem_Click(null, null));
            Assert.Equal("1.1 2.2 3.0", app.Ui(() => Rows()));

            app.Ui(() => MainWindow.MW.Close());
            Assert.True(app.Ended());
            Assert.Equal(new[] { "song1.wav", "song2.wav", "song0.wav" }, File.ReadAllLines(Path.Combine(app.Dir, "playlist.txt")).Select(Path.GetFileName));
        }

        [Fact]
        public void ClickOnTheScrollBarAndTheWheelScrollTheRows()
        {
            using App app = App.StartWith(Enumerable.Repeat(1, 25).ToArray());
            Assert.True(app.Ui(() => MainWindow.MW.scrollBar.Visible));
            app.Click(() => MainWindow.MW.scrollBar.PointToScreen(new System.Drawing.Point(5, MainWindow.MW.scrollBar.Height - 2)));
            Assert.True(app.WaitFor(() => !PlScroll.plScrollBgWorker.IsBusy && Playlist.playList.FirstDisplayedScrollingRowIndex == 6));
            Assert.True(app.Ui(() => MainWindow.MW.scrollButton.Bottom == MainWindow.MW.scrollBar.Height));

            app.Ui(() => { Playlist.canScroll = true; Playlist.playList_MouseWheel(Playlist.playList, new MouseEventArgs(MouseButtons.None, 0, 0, 0, 120)); });
            Assert.Equal(1, app.Ui(() => Playlist.playList.FirstDisplayedScrollingRowIndex));
        }
    }
}
