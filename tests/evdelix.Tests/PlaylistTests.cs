/*
 * Check playlist editing, selection, menus, sorting and scrolling. Most tests call Playlist
 * handlers on the UI thread; some send real key presses and clicks through the display. Rows()
 * renders each row as its number followed by the song digit from its title, so the expected
 * strings show both the row order and which song each row holds.
 */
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
            // Cell 2 holds a number such as "1." and cell 3 a title such as "Artist0 - Title0",
            // whose character at index 6 is the song digit, giving "1.0". Only one digit is read,
            // so this fits up to ten songs.
            return string.Join(" ", Playlist.playList.Rows.Cast<DataGridViewRow>().Select(row => row.Cells[2].Value + row.Cells[3].Value.ToString().Substring(6, 1)));
        }

        [Fact]
        public void CtrlDownMovesTheSelectedRowsOneDownAndRenumbers()
        {
            using App app = App.StartWith(1, 1, 1, 1);
            app.Ui(() => { Playlist.focusOnPlayList(0); Playlist.playList.Rows[1].Selected = true; });
            Assert.Equal("0 1", app.Ui(() => string.Join(" ", Playlist.mySelectedRows)));
            app.Ui(() => Playlist.ctrlDown_CtrlUp_Scenario(new KeyEventArgs(Keys.Control | Keys.Down)));

            // The wait ends once the grabbed row is released and the top row's first cell reads 2,
            // the song that moved up.
            Assert.True(app.WaitFor(() => !Playlist.playlistBgWkr.IsBusy && Playlist.rowGrabbed == -1 && Playlist.playList.Rows[0].Cells[0].Value.ToString() == "2"));
            // Song 2, the row below the block, moves above it, and the numbering is redone: 1.2
            // 2.0 3.1 4.3.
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
            // Deleting row 0 moves the songs up, so the playing song 2 becomes index 1 and its new
            // row keeps the playing colour.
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
                // Row 0 cannot move up, so Move to top and Move up are off, and the last row, 2,
                // loses the two moves down. With all rows selected, Select all is off too, and the
                // playing row 1 cannot be renamed.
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
            // Lengths 1, 3 and 2 sort to songs 0, 2 and 1; a second click reverses the order.
            Assert.Equal("1.0 2.2 3.1", app.Ui(() => Rows()));
            app.Ui(() => TopMenu.byLengthToolStripMenuItem_Click(null, null));
            Assert.Equal("1.1 2.2 3.0", app.Ui(() => Rows()));

            app.Ui(() => MainWindow.MW.Close());
            Assert.True(app.Ended());
            // Closing saves playlist.txt in the displayed row order, not in the order the songs
            // were added.
            Assert.Equal(new[] { "song1.wav", "song2.wav", "song0.wav" }, File.ReadAllLines(Path.Combine(app.Dir, "playlist.txt")).Select(Path.GetFileName));
        }

        private static System.Drawing.Point RowPoint(int row)
        {
            System.Drawing.Rectangle cell = Playlist.playList.GetCellDisplayRectangle(3, row, false);
            // The point is 20 px into the title cell and halfway down it, turned into screen
            // coordinates for the pointer.
            return Playlist.playList.PointToScreen(new System.Drawing.Point(cell.X + 20, cell.Y + cell.Height / 2));
        }

        /// <summary>
        /// Clicks a row on the display with the button given, holding the keys given.
        /// </summary>
        private static void ClickRow(App app, int row, string keys = "", int button = 1)
        {
            System.Drawing.Point point = app.Ui<int, System.Drawing.Point>(RowPoint, row);
            // Held keys go down 0.3 s before the pointer moves, so the click sees them, and come
            // up only after the pause that follows the click. Button 1 is left and 3 is right.
            App.Xdo((keys == "" ? "" : "keydown " + keys + " sleep 0.3 ") + "mousemove " + point.X + " " + point.Y + " click " + button + " sleep 0.3" + (keys == "" ? "" : " keyup " + keys));
        }

        private static string Selection()
        {
            // The string has three parts: mySelectedRows in its own order, the grid's selected
            // rows sorted, and the current row. Clicking row 1 inside the selection 1 2 gives "2
            // 1|1 2|1".
            return string.Join(" ", Playlist.mySelectedRows) + "|" + string.Join(" ", Playlist.playList.SelectedRows.Cast<DataGridViewRow>().Select(row => row.Index).OrderBy(i => i)) + "|" + Playlist.playList.CurrentRow?.Index;
        }

        [Fact]
        public void ClicksAndShiftArrowsSelectWholeRowsAsTheHandlersSay()
        {
            using App app = App.StartWith(1, 1, 1, 1, 1, 1, 1, 1);
            ClickRow(app, 1);
            App.Xdo("key --delay 100 shift+Down shift+Down shift+Up");
            // Shift+Down twice widens the selection from row 1 to rows 1 2 3, and Shift+Up narrows
            // it back to 1 2, with row 2 current.
            Assert.True(app.WaitFor(() => Selection() == "1 2|1 2|2"), app.Ui(() => Selection()));

            ClickRow(app, 5, "ctrl");
            Assert.True(app.WaitFor(() => Selection() == "1 2 5|1 2 5|5"), app.Ui(() => Selection()));
            ClickRow(app, 5, "ctrl");
            Assert.True(app.WaitFor(() => Selection() == "1 2|1 2|2"), app.Ui(() => Selection()));

            // A click inside the selection keeps it and makes the clicked row current.
            ClickRow(app, 1);
            Assert.True(app.WaitFor(() => Selection() == "2 1|1 2|1"), app.Ui(() => Selection()));

            // A right click on another row selects it alone before its menu is made.
            ClickRow(app, 7, "", 3);
            Assert.True(app.WaitFor(() => PlMenu.plMenu != null && PlMenu.plMenu.Visible));
            // Row 7 is the last of eight rows, so its menu disables the two moves down.
            Assert.Equal("7|7|7 Move down Move to bottom", app.Ui(() => Selection() + " " + string.Join(" ", PlMenu.plMenu.Items.Cast<ToolStripItem>().Where(item => !item.Enabled).Select(item => item.Text))));
            App.Xdo("key Escape");
        }

        [Fact]
        public void ScrollBarWheelAndPagingMoveTheRowsAsAsked()
        {
            using App app = App.StartWith(Enumerable.Repeat(1, 30).ToArray());
            Assert.True(app.Ui(() => MainWindow.MW.scrollBar.Visible));
            ClickRow(app, 2);
            app.Click(() => MainWindow.MW.scrollBar.PointToScreen(new System.Drawing.Point(5, MainWindow.MW.scrollBar.Height - 2)));
            // A click 2 px above the bottom of the bar scrolls to the end: 30 rows with row 11 at
            // the top means 19 rows are in view.
            Assert.True(app.WaitFor(() => !PlScroll.plScrollBgWorker.IsBusy && Playlist.playList.FirstDisplayedScrollingRowIndex == 11));
            Assert.True(app.Ui(() => MainWindow.MW.scrollButton.Bottom == MainWindow.MW.scrollBar.Height));

            // One notch of the wheel over the playlist, which has the keyboard, moves five rows.
            System.Drawing.Point point = app.Ui<int, System.Drawing.Point>(RowPoint, 15);
            // In X11, button 4 is one wheel step up, so the top row moves from 11 to 6.
            App.Xdo("mousemove " + point.X + " " + point.Y + " sleep 0.3 click 4");
            Assert.True(app.WaitFor(() => Playlist.playList.FirstDisplayedScrollingRowIndex != 11));
            System.Threading.Thread.Sleep(300);
            Assert.Equal(6, app.Ui(() => Playlist.playList.FirstDisplayedScrollingRowIndex));

            App.Xdo("key --delay 200 Next Next Prior");
            // From current row 2, two Page Down presses and one Page Up leave row 10 current and
            // at the top.
            Assert.True(app.WaitFor(() => Playlist.playList.CurrentRow.Index == 10), app.Ui(() => Selection()));
            Assert.Equal(10, app.Ui(() => Playlist.playList.FirstDisplayedScrollingRowIndex));
        }

        [Fact]
        public void DeleteAfterASortKeepsTheShuffleOrderOfTheSongsLeft()
        {
            using App app = App.StartWith(33, 32, 31, 30);
            app.Ui(() => { Playlist.focusOnPlayList(0); PlayPause.playPauseRelease(); });
            Assert.True(app.WaitFor(() => Player.currentlyPlaying == 0 && !MainBgWorker.mainBgWorker.IsBusy));
            // The shuffle order 0 3 1 2 is given by song index; the sort then puts the shortest
            // song, 3, first.
            app.Ui(() => { Program.settings[0] = true; RepeatShuffle.shuffleList.AddRange(new[] { 0, 3, 1, 2 }); TopMenu.byLengthToolStripMenuItem_Click(null, null); });
            Assert.Equal("1.3 2.2 3.1 4.0", app.Ui(() => Rows()));
            app.Ui(() => { Playlist.focusOnPlayList(2); Playlist.playlistBgWkr.RunWorkerAsync(new object[] { "delete" }); });

            Assert.True(app.WaitFor(() => !Playlist.playlistBgWkr.IsBusy && Playlist.playList.Rows.Count == 3));
            // The deleted row 2 holds song 1. Dropping it from 0 3 1 2 gives 0 3 2, and lowering
            // the song indexes above 1 gives 0 2 1.
            Assert.Equal("1.3 2.2 3.0|0 2 1", app.Ui(() => Rows() + "|" + string.Join(" ", RepeatShuffle.shuffleList)));
        }

        [Fact]
        public void DeletingNearTheEndShowsAsManyRowsAsFit()
        {
            using App app = App.StartWith(Enumerable.Repeat(1, 30).ToArray());
            app.Click(() => MainWindow.MW.scrollBar.PointToScreen(new System.Drawing.Point(5, MainWindow.MW.scrollBar.Height - 2)));
            Assert.True(app.WaitFor(() => !PlScroll.plScrollBgWorker.IsBusy && Playlist.playList.FirstDisplayedScrollingRowIndex == 11));
            ClickRow(app, 27);
            ClickRow(app, 29, "shift");
            App.Xdo("key Delete");
            Assert.True(app.WaitFor(() => !Playlist.playlistBusy && Playlist.playList.Rows.Count == 27));
            // Deleting rows 27 to 29 leaves 27 rows. With 19 in view, the top row becomes 27 - 19
            // = 8 and the scroll button stays at the bottom.
            Assert.Equal("8 True", app.Ui(() => Playlist.playList.FirstDisplayedScrollingRowIndex + " " + (MainWindow.MW.scrollButton.Bottom == MainWindow.MW.scrollBar.Height)));

            // When the rest fits, the rows above come back.
            ClickRow(app, 10);
            ClickRow(app, 26, "shift");
            App.Xdo("key Delete");
            Assert.True(app.WaitFor(() => !Playlist.playlistBusy && Playlist.playList.Rows.Count == 10));
            // Deleting rows 10 to 26 leaves 10 rows, which all fit, so row 0 is back at the top.
            Assert.Equal(0, app.Ui(() => Playlist.playList.FirstDisplayedScrollingRowIndex));
        }
    }
}
