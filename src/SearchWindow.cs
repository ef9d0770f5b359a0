/*
 * Shows a modal search dialog that filters playlist titles and jumps to the chosen song. Each
 * keystroke restarts a 500 ms timer, and on its tick updateListBox rebuilds the list from titles
 * in column 3 that contain the text, ignoring case. Each listed item's column-0 value goes into
 * songIndexes at the same position. Enter or a double-click maps the selection back to a playlist
 * row, closes the dialog, focuses that row, starts the main worker with "playenter" and scrolls
 * the playlist. The static methods all act through SW, which must hold the instance before they
 * are called.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace evdelix
{
    public partial class SearchWindow : Form
    {
        private static int maxLetters = 63;

        public static SearchWindow SW = null;
        /// <summary>
        /// Phrase the list was last built for. Its starting value differs from an empty search box,
        /// so the first call always builds the list.
        /// </summary>
        public static string activePhrase = "none";
        /// <summary>
        /// Set to force a rebuild even when the phrase is unchanged.
        /// </summary>
        public static bool mustRefresh = false;

        /// <summary>
        /// Parallel to searchListBox.Items: entry i is the column-0 value of list item i.
        /// </summary>
        private static List<int> songIndexes = new List<int>();

        public SearchWindow()
        {
            InitializeComponent();
            DoubleBuffered = true;
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.Selectable, false);
            UpdateStyles();
            searchTextBox.TextChanged += new EventHandler(searchTextBox_TextChanged);
            // Borrows key handlers from TagEditWindow.TE, so that window must exist before this
            // constructor runs.
            searchTextBox.KeyDown += TagEditWindow.TE.TextBoxes_KeyDown;
            searchTextBox.KeyUp += TagEditWindow.TE.TextBoxes_KeyUp;
            searchListBox.MouseDoubleClick += new MouseEventHandler(searchListBox_MouseDoubleClick);
            swTimer.Tick += new EventHandler(swTimer_Tick);
        }

        public static void showSearchWin()
        {
            if(activePhrase == "none") // I mean only first showing after program start
            {         
                SW.searchTextBox.Select();
            }
            // Only shows the dialog when it is not already visible. ShowDialog blocks until the
            // dialog closes.
            updateListBox(SW.searchTextBox.Text, true);
            PlayerControlButton.plCtrlBtnState = "";
        }

        public static void updateListBox(string phrase, bool showWin)
        {
            {
                // Skips the rebuild when nothing has changed, so reopening with the same text
                // keeps the list and any selection.
                if (phrase != activePhrase || mustRefresh)
                {
                    SW.searchListBox.Items.Clear();
                    songIndexes.Clear();
                    activePhrase = SW.searchTextBox.Text;
                    mustRefresh = false;

                    // An empty phrase lists every row in playlist order.
                    if (phrase == "")
                    {
                        foreach (DataGridViewRow row in Playlist.playList.Rows)
                        {
                            SW.searchListBox.Items.Add(fixTitleLength(row.Cells[3].Value.ToString()));
                            songIndexes.Add(Convert.ToInt16(row.Cells[0].Value));
                        }
                        Console.WriteLine("updateListBox1");
                    }
                    else
                    {
                        foreach (DataGridViewRow row in Playlist.playList.Rows)
                        {
                            if (row.Cells[3].Value.ToString().ToLower().Contains(phrase.ToLower()))
                            {
                                SW.searchListBox.Items.Add(fixTitleLength(row.Cells[3].Value.ToString()));
                                songIndexes.Add(Convert.ToInt16(row.Cells[0].Value));
                            }
                        }
                        Console.WriteLine("updateListBox2");
                    }                   
                }
            }
            if (showWin && !SW.Visible)
            {
                SW.ShowDialog();
            }
        }

        /// <summary>
        /// Enter is handled here before the multiline text box can insert a newline, and returning
        /// true consumes the key.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys key)
        {
            if (key == Keys.Return)
            {
                enterAndDoubleClick_Scenario();
                return true;
            }
            if (key == Keys.Escape)
            {
                Close();
                return true;
            }
            return base.ProcessCmdKey(ref msg, key);
        }

        private static void enterAndDoubleClick_Scenario()
        {
            // Does nothing when no item is selected.
            if(SW.searchListBox.SelectedIndex != -1)
            {
                int factualIndex = Playlist.findRowIndex(songIndexes[SW.searchListBox.SelectedIndex]);
                int probableFdsr = -1;
                // probableFdsr stays -1 when the row is already visible, so the final scroll call
                // receives -1.
                if (!Playlist.rowOnCurrentPage(factualIndex))
                {
                    probableFdsr = Playlist.calcFdsr("centerCurrentRow", factualIndex);
                }

                SW.Close();
                Playlist.focusOnPlayList(factualIndex, -1); // -1 because calcFdsr was made already

                MainWindow.MW.Invoke((Action)delegate() { MainBgWorker.mainBgWorker.RunWorkerAsync("playenter"); });
                Playlist.setFirstDisplayedScrollingRowIndex(probableFdsr);
            }
        }

        public static void searchListBox_MouseDoubleClick(Object sender, MouseEventArgs e)
        {
            enterAndDoubleClick_Scenario();
        }

        /// <summary>
        /// Keeps titles within maxLetters. An 80-character title becomes its first 58 characters
        /// plus " ...", 62 characters in all.
        /// </summary>
        private static string fixTitleLength(string title)
        {
            if (title.Length > maxLetters)
            {
                return title.Substring(0, maxLetters - 1 - 4) + " ...";
            }
            return title;
        }

        #region zdarzenia arg

        /// <summary>
        /// Debounces typing: each change restarts the 500 ms countdown, so filtering runs once, 500
        /// ms after the last keystroke.
        /// </summary>
        public static void searchTextBox_TextChanged(Object sender, EventArgs e)
        {
            if (!SW.swTimer.Enabled)
            {
                SW.swTimer.Start();
            }
            else
            {
                SW.swTimer.Stop();
                SW.swTimer.Start();
            }
        }

        private static void swTimer_Tick(Object sender, EventArgs e)
        {
            // Stopping first makes each pause in typing trigger one rebuild, not one every
            // interval.
            SW.swTimer.Stop();
            updateListBox(SW.searchTextBox.Text, false);
        }
        #endregion
    }
}
