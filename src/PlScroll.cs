/*
 * Runs a custom playlist scrollbar made of two controls on the main window: a bar (scrollBack) and
 * a draggable button (scrollFront). Mouse handlers on either control queue a run of the one shared
 * BackgroundWorker, passing a command string plus the event data. DoWork hands pointer movement to
 * BarMovement, stores either a first visible row index or a snapped button Y in the static field
 * number, and reports progress 1 or 2. plScrollBgWorker_UpdateUI then moves the button and scrolls
 * the playlist on the UI thread. calcScrollButtonHeight must run before any row index is computed,
 * because it sets pixelsPerRow.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace evdelix
{
    static class PlScroll
    {
        public static BackgroundWorker plScrollBgWorker = new BackgroundWorker
        {
            WorkerReportsProgress = true,
            WorkerSupportsCancellation = true
        };
        /// <summary>
        /// Command array of the latest run, kept after DoWork returns so the completion handler can
        /// tell which command ran.
        /// </summary>
        public static object[] args = null;
        /// <summary>
        /// Holds a row index after progress 1 and a button Y pixel after progress 2; UpdateUI reads
        /// it according to the progress code.
        /// </summary>
        public static int number = -1;
        /// <summary>
        /// Pixels of button travel per scrolled row; stays -1 until calcScrollButtonHeight finds
        /// more rows than fit.
        /// </summary>
        public static double pixelsPerRow = -1;
        /// <summary>
        /// True from a left press until release; move handlers ignore the mouse unless it is set.
        /// </summary>
        public static bool plScrollGrabbed = false;
        public static bool blockPlScrollUpdate = false;


        /// <summary>
        /// Sizes the button in proportion to the visible share of rows, with the button width as
        /// the minimum. Example: bar 300, 60 rows, 20 visible gives 300/(60/20)=100, leaving 200
        /// pixels of travel over 40 rows, so pixelsPerRow=5. Returns -1 when every row fits, and
        /// then pixelsPerRow is left unchanged.
        /// </summary>
        public static int calcScrollButtonHeight(int playListRowsCount)
        {
            int res = -1;
            if (playListRowsCount > Playlist.maxRowsVisible)
            {
                double x = MainWindow.MW.scrollBar.Height / ((double)playListRowsCount / Playlist.maxRowsVisible);
                // With very many rows the ratio can drop below a few pixels, so the clamp keeps
                // the button large enough to grab.
                if (x < MainWindow.MW.scrollButton.Width)
                {
                    x = MainWindow.MW.scrollButton.Width;
                }
                res = (int)Math.Round(x);
                x = MainWindow.MW.scrollBar.Height - res;
                pixelsPerRow = calcPixelsPerRow(x, playListRowsCount);
            }
            return res;
        }
        private static double calcPixelsPerRow(double scrollBarHeightMinusButtonHeight, int playListRowsCount)
        {
            return scrollBarHeightMinusButtonHeight / (playListRowsCount - Playlist.maxRowsVisible);
        }

        /// <summary>
        /// Converts a button Y into the first visible row. With pixelsPerRow 5, Y 100 gives row 20.
        /// The default -1 means use the button's current Y.
        /// </summary>
        public static int calcFirstDisplayedScrollingRowIndex(int scrollButtonY = -1)
        {
            if(scrollButtonY == -1)
            {
                scrollButtonY = MainWindow.MW.scrollButton.Location.Y;
            }
            if(Playlist.playList.Rows.Count > Playlist.maxRowsVisible)
            {
                return (int)Math.Round((scrollButtonY / pixelsPerRow));
            }
            return -1;
        }

        /// <summary>
        /// Reverses the row mapping so the button lands exactly where the current first row puts
        /// it. Row 20 with bar 300, button 100 and 60 rows against 20 visible gives
        /// 20*(200/40)=100. Returns 0 when the grid reports no first row, and -1 when everything
        /// fits.
        /// </summary>
        public static int calcAfterScrollProperButtonPos(int playlistRowsCount, int scrollButtonHeight)
        {            
            if(playlistRowsCount > Playlist.maxRowsVisible)
            {
                if(Playlist.playList.FirstDisplayedScrollingRowIndex != -1)
                {
                    return (int)Math.Round(Playlist.playList.FirstDisplayedScrollingRowIndex * ((MainWindow.MW.scrollBar.Height - scrollButtonHeight) / ((double)playlistRowsCount - Playlist.maxRowsVisible)));
                }
                else if(Playlist.playList.FirstDisplayedScrollingRowIndex == -1)
                {
                    return 0;
                }
            }
            return -1;
        }

        public static void updatePlScroll(int x, int y)
        {
            MainWindow.MW.scrollButton.Location = new Point(x, y);
            // Update repaints the bar's invalid area at once, so the drag does not wait for a
            // later paint message.
            MainWindow.MW.scrollBar.Update();
        }

        public static void showScrollBar(bool option)
        {
            MainWindow.MW.scrollBar.Visible = option;
            MainWindow.MW.scrollButton.Visible = option;
            MainWindow.MW.scrollBar.Refresh();
            MainWindow.MW.scrollButton.Refresh();
            MainWindow.MW.scrollBar.BringToFront();
        }

        public static void setScrollButtonHeight(int height)
        {
            MainWindow.MW.scrollButton.Height = height;
        }


        #region ...background worker events...
        /// <summary>
        /// Starts a button drag only for a left press while plCtrlBtnState is empty and no run is
        /// in progress.
        /// </summary>
        public static void scrollFront_MouseDown(object sender, MouseEventArgs e)
        {
            if (PlayerControlButton.plCtrlBtnState == "" && e.Button == MouseButtons.Left && !plScrollBgWorker.IsBusy)
            {
                plScrollGrabbed = true;
                // BeginInvoke puts the start on the UI message queue, so the handler returns at
                // once. A start queued behind another finds the worker busy and is dropped.
                MainWindow.MW.BeginInvoke((Action)delegate()
                {
                    if (!plScrollBgWorker.IsBusy) plScrollBgWorker.RunWorkerAsync(new object[] { "buttonMouseDown", sender, e });
                });
            }
        }

        /// <summary>
        /// Drag moves carry no state check, only the grabbed flag. A move that arrives while a run
        /// is busy is dropped, so only some moves reach the worker.
        /// </summary>
        public static void scrollFront_MouseMove(object sender, MouseEventArgs e)
        {
            if (plScrollGrabbed && !plScrollBgWorker.IsBusy)
            {
                MainWindow.MW.BeginInvoke((Action)delegate()
                {
                    if (!plScrollBgWorker.IsBusy) plScrollBgWorker.RunWorkerAsync(new object[] { "buttonMouseMove", sender, e });
                });
            }
        }

        public static void scrollFront_MouseUp(object sender, MouseEventArgs e)
        {
            if (PlayerControlButton.plCtrlBtnState == "")
            {
                if (!plScrollBgWorker.IsBusy)
                {
                    MainWindow.MW.BeginInvoke((Action)delegate()
                    {
                        if (!plScrollBgWorker.IsBusy) plScrollBgWorker.RunWorkerAsync(new object[] { "buttonMouseUp" });
                    });
                }
                // Cleared even when the release run is dropped, so the completion handler can
                // still snap the button.
                plScrollGrabbed = false;
            }
        }

        /// <summary>
        /// A press on the bar itself; BarMovement decides the new button position from the click.
        /// </summary>
        public static void scrollBack_MouseDown(object sender, MouseEventArgs e)
        {
            if (PlayerControlButton.plCtrlBtnState == "" && e.Button == MouseButtons.Left && !plScrollBgWorker.IsBusy)
            {
                plScrollGrabbed = true;
                MainWindow.MW.BeginInvoke((Action)delegate()
                {
                    if (!plScrollBgWorker.IsBusy) plScrollBgWorker.RunWorkerAsync(new object[] { "barMouseDown", sender, e });
                });
            }
        }

        public static void scrollBack_MouseMove(object sender, MouseEventArgs e)
        {
            if (PlayerControlButton.plCtrlBtnState == "" && plScrollGrabbed && !plScrollBgWorker.IsBusy)
            {
                MainWindow.MW.BeginInvoke((Action)delegate()
                {
                    if (!plScrollBgWorker.IsBusy) plScrollBgWorker.RunWorkerAsync(new object[] { "barMouseMove", sender, e });
                });
            }
        }

        public static void scrollBack_MouseUp(object sender, MouseEventArgs e)
        {
            if (PlayerControlButton.plCtrlBtnState == "")
            {
                if (!plScrollBgWorker.IsBusy)
                {
                    MainWindow.MW.BeginInvoke((Action)delegate()
                    {
                        if (!plScrollBgWorker.IsBusy) plScrollBgWorker.RunWorkerAsync(new object[] { "barMouseUp" });
                    });
                }
                plScrollGrabbed = false;
            }
        }

        /// <summary>
        /// Runs off the UI thread and dispatches on the command string. Moves act only while the
        /// left button is held. Releases compute the snapped Y, and the matching UpdateUI case
        /// places the button there.
        /// </summary>
        public static void plScrollBgWorker_DoWork(object sender, DoWorkEventArgs e)
        {          
            args = e.Argument as object[];
            if(args[0] as string == "buttonMouseDown")
            {
                BarMovement.buttonMouseDown("plscroll", args[1], args[2] as MouseEventArgs);
            }
            else if(args[0] as string == "buttonMouseMove")
            {
                if ((args[2] as MouseEventArgs).Button == MouseButtons.Left)
                {
                    BarMovement.buttonMouseMove("plscroll", args[1], args[2] as MouseEventArgs);
                    number = calcFirstDisplayedScrollingRowIndex(BarMovement.mutableButtonCoor);
                    plScrollBgWorker.ReportProgress(1);
                }
            }
            else if (args[0] as string == "buttonMouseUp")
            {
                number = calcAfterScrollProperButtonPos(Playlist.playList.Rows.Count, MainWindow.MW.scrollButton.Height);
                plScrollBgWorker.ReportProgress(2);
            }
            else if(args[0] as string == "barMouseDown")
            {
                BarMovement.barMouseDown("plscroll", args[1], args[2] as MouseEventArgs);
                number = calcFirstDisplayedScrollingRowIndex(BarMovement.mutableButtonCoor);
                plScrollBgWorker.ReportProgress(1);
            }
            else if(args[0] as string == "barMouseMove")
            {
                if((args[2] as MouseEventArgs).Button == MouseButtons.Left)
                {
                    BarMovement.barMouseMove("plscroll", args[1], args[2] as MouseEventArgs);
                    number = calcFirstDisplayedScrollingRowIndex(BarMovement.mutableButtonCoor);
                    plScrollBgWorker.ReportProgress(1);
                }
            }
            else if(args[0] as string == "barMouseUp")
            {
                number = calcAfterScrollProperButtonPos(Playlist.playList.Rows.Count, MainWindow.MW.scrollButton.Height);
                plScrollBgWorker.ReportProgress(2);
            }
        }
        public static void plScrollBgWorker_UpdateUI(object sender, ProgressChangedEventArgs e)
        {
            switch (e.ProgressPercentage)
            {
                case 1: 
                    updatePlScroll(BarMovement.fixedButtonCoor, BarMovement.mutableButtonCoor);
                    Playlist.setFirstDisplayedScrollingRowIndex(number);
                    break;
                case 2:
                    updatePlScroll(0, number);
                    break;
                case 3:
                    updatePlScroll(BarMovement.fixedButtonCoor, BarMovement.mutableButtonCoor);
                    break;
            }
        }
        public static void plScrollBgWorker_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            // A release that comes during a move run finds the worker busy and skips its own snap
            // run. So when a move run ends and the flag is already cleared, the button is snapped
            // here to the first row's position.
            if(args[0] as string == "buttonMouseMove" || args[0] as string == "barMouseMove")
            {
                if (!plScrollGrabbed)
                {
                    updatePlScroll(0, calcAfterScrollProperButtonPos(Playlist.playList.Rows.Count, MainWindow.MW.scrollButton.Height));
                }
            }
        }
        #endregion
    }
}
