/*
 * Drives the tag editor and the search window with real keystrokes sent by App.Xdo, while every
 * assertion reads WinForms state through app.Ui. Each dialog is opened by BeginInvoke inside the
 * Ui call, so that call returns rather than waiting on the dialog. WaitForDialog must succeed
 * before keys are typed. WaitFor then polls until the asynchronous result shows up.
 */
using System;
using System.IO;
using Xunit;

namespace evdelix.Tests
{
    public class TagSearchTests
    {
        [Fact]
        public void RenameWritesTheTagsIntoTheFileAndTheRow()
        {
            using App app = App.StartWith(1, 1);
            // Focusing row 1 makes the editor open on the second track, whose fields read Artist1
            // and Title1 and whose file is song1.wav.
            app.Ui(() => { Playlist.focusOnPlayList(1); MainWindow.MW.BeginInvoke(new Action(TagEditWindow.openTagEditWin)); });
            app.WaitForDialog();
            Assert.Equal("Artist1 Title1", app.Ui(() => TagEditWindow.TE.edit_artist.Text + " " + TagEditWindow.TE.edit_title.Text));
            // The artist is typed over; the title is cleared.
            App.Xdo("type --delay 20 Renamed");
            App.Xdo("key Tab ctrl+a BackSpace Return");

            // The row is only checked once the playlist worker is idle and the editor is hidden;
            // with the title empty the row reads "Renamed - ".
            Assert.True(app.WaitFor(() => !Playlist.playlistBgWkr.IsBusy && !TagEditWindow.TE.Visible && Playlist.playList.Rows[1].Cells[3].Value.ToString() == "Renamed - "));
            using (TagLib.File file = TagLib.File.Create(Path.Combine(app.Dir, "song1.wav")))
            {
                Assert.Equal("Renamed", file.Tag.FirstPerformer);
                Assert.True(string.IsNullOrEmpty(file.Tag.Title));
            }
        }

        [Fact]
        public void SearchFiltersTheTitlesAndPlaysTheChosenOne()
        {
            using App app = App.StartWith(30, 30, 30);
            // UI_Blocked is set before the window shows, and the Escape case then checks that it
            // is cleared when the window closes.
            app.Ui(() => { MainWindow.MW.BeginInvoke(new Action(() => { MainWindow.UI_Blocked = true; SearchWindow.showSearchWin(); })); });
            app.WaitForDialog();
            Assert.Equal(3, app.Ui(() => SearchWindow.SW.searchListBox.Items.Count));
            App.Xdo("key Escape");
            Assert.True(app.WaitFor(() => !SearchWindow.SW.Visible && !MainWindow.UI_Blocked));

            app.Ui(() => { MainWindow.MW.BeginInvoke(new Action(() => { MainWindow.UI_Blocked = true; SearchWindow.showSearchWin(); })); });
            app.WaitForDialog();
            // Typing uppercase IST2 still leaves "Artist2 - Title2", so the filter matches inside
            // the text without regard to case.
            App.Xdo("type --delay 20 IST2");
            Assert.True(app.WaitFor(() => SearchWindow.SW.searchListBox.Items.Count == 1 && SearchWindow.SW.searchListBox.Items[0].ToString() == "Artist2 - Title2"));
            app.Ui(() => SearchWindow.SW.searchListBox.SelectedIndex = 0);
            App.Xdo("key Return");

            // Return plays the chosen match, so track 2 becomes current and the main window title
            // names it.
            Assert.True(app.WaitFor(() => Player.currentlyPlaying == 2 && MainWindow.MW.Text == "Artist2 - Title2" && !SearchWindow.SW.Visible));
        }
    }
}
