/*
 * Drives the playback position slider from two BackgroundWorkers that share static state. While
 * command is "run", loopedWorker polls every 10 ms and turns stopWatch's elapsed time plus the
 * pixel correction xOffset into a button position, asking for a redraw through progress reports;
 * "sleep" idles it and "leave" ends it. Mouse handlers on the button and the bar set grabbed and
 * queue one onClickWorker run per event, carrying the event name, sender and args. A mouse-down
 * stops the loop, moves update the button and time text, and a mouse-up folds the drag into
 * xOffset, seeks the player and starts the loop again. A "shuttling" request with a Left or Right
 * key event goes through the same worker.
 */
using evdelix;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Timers;
using System.Diagnostics;
using System.ComponentModel;
using System.Threading;

namespace evdelix
{
    static class TrackBar
    {
        /// <summary>
        /// Milliseconds slept between loopedWorker passes, so the button is recomputed at most
        /// about a hundred times a second.
        /// </summary>
        private static readonly int delay = 10;

        /// <summary>
        /// Handles one mouse or shuttling event per run; events that arrive while it is busy are
        /// dropped, not queued.
        /// </summary>
        public static BackgroundWorker onClickWorker = new BackgroundWorker() { WorkerReportsProgress = true, };
        public static BackgroundWorker loopedWorker = new BackgroundWorker() { WorkerReportsProgress = true, };
        /// <summary>
        /// The last run's argument array, kept so onClickWorker_Completed can tell which event ran.
        /// </summary>
        public static object[] args = null;
        /// <summary>
        /// The grab point from the button mouse-down, used so a drag keeps that point under the
        /// cursor.
        /// </summary>
        private static Point mouseLocation;

        /// <summary>
        /// Built on the worker thread and shown by onClickWorker_UpdateUI on progress code 1.
        /// </summary>
        private static string timeText = null;

        #region Stopwatch related - Used for looped timeWorker.
        /// <summary>
        /// Measures playback since its last restart. It is stopped during a drag and resumed
        /// afterwards, so after a seek the elapsed time alone no longer matches the track, and
        /// xOffset makes up the difference.
        /// </summary>
        public static Stopwatch stopWatch = new Stopwatch();
        #endregion

        #region TrackBar and TimeDisplay related
        /// <summary>
        /// "run" makes loopedWorker move the button, "sleep" makes it idle and "leave" ends its
        /// loop; the mouse paths set DisplayInfo.command alongside it.
        /// </summary>
        public static string command = "leave";

        public static bool grabbed = false;

        /// <summary>
        /// Button x in pixels, kept between 0 and the track width minus the button width by
        /// verifyTrackBarButtonPos; both workers write it and the UI update methods read it.
        /// </summary>
        public static int tbButtonMutableCoor = 0;
        /// <summary>
        /// Passed through unchanged as the button's y coordinate.
        /// </summary>
        public static int tbButtonFixedCoor = 0;

        /// <summary>
        /// Pixels added to the stopwatch-based position. It collects every drag and shuttle
        /// distance so the looped position matches where playback was moved.
        /// </summary>
        public static int xOffset = 0;          // Used when tbButton is moved by the user manually.
        private static int pixelsMovedOnShuttling = 5;
        public static double lrArrowsXoffset = 0;
        /// <summary>
        /// Button x when a drag began; mouseUp adds the distance moved from here to xOffset.
        /// </summary>
        public static int grabStartX = 0;
        #endregion

        #region TrackBar related methods
        /// <summary>
        /// "all" also returns the button to 0, "withoutfirst" keeps the button position, and any
        /// other value changes nothing.
        /// </summary>
        public static void resetTrackBarVars(string howMany = "all")
        {
            if (howMany == "all") { tbButtonMutableCoor = 0; xOffset = 0; grabStartX = 0; }
            else if (howMany == "withoutfirst") { xOffset = 0; grabStartX = 0; }
        }


        /// <summary>
        /// Clamps a button x into the track. On overshoot to the right with updateXOffset set, the
        /// excess is taken off xOffset so the offset agrees with the clamped position: with a 200
        /// px range, 207 returns 200 and xOffset drops by 7. Underflow on the left is clamped
        /// without touching xOffset.
        /// </summary>
        public static int verifyTrackBarButtonPos(int buttonMutableCoor, bool updateXOffset = false)
        {
            if (buttonMutableCoor < 0) { buttonMutableCoor = 0; }
            else if (buttonMutableCoor > MainWindow.MW.sliderPanel.Width - MainWindow.MW.sliderButton.Width)
            {
                if (updateXOffset) { xOffset -= buttonMutableCoor - (MainWindow.MW.sliderPanel.Width - MainWindow.MW.sliderButton.Width); }

                buttonMutableCoor = MainWindow.MW.sliderPanel.Width - MainWindow.MW.sliderButton.Width;
            }

            return buttonMutableCoor;
        }


        public static void mouseUp()
        {
            // grabStartX is the button's position at grab time; the drag distance is added to
            // xOffset to keep the looped position consistent.
            xOffset += tbButtonMutableCoor - grabStartX;

            // The seek target scales the button position to the song length: a 200 px range,
            // position 50 and length 120000 give 30000, in the units of currentSongLength.
            Player.MoveSongTo(Convert.ToUInt64(tbButtonMutableCoor * Player.currentSongLength / (MainWindow.MW.slider.Width - MainWindow.MW.sliderButton.Width)));

            // Start resumes without resetting, so elapsed time plus the updated xOffset gives the
            // new position; while paused the loop stays asleep.
            if (!Player.track.Paused) { stopWatch.Start(); command = "run"; DisplayInfo.command = "run"; }
        }


        /// <summary>
        /// Sets control properties directly, so in this file it runs on the UI thread through
        /// progress handlers or Invoke. slider2 widens to the button x plus half its own height,
        /// and Refresh repaints the panel at once.
        /// </summary>
        public static void updateTrackBar(int buttonMutableCoor, int buttonFixedCoor)
        {
            MainWindow.MW.slider2.Width = buttonMutableCoor + (MainWindow.MW.slider2.Height / 2);

            MainWindow.MW.sliderButton.Location = new Point(buttonMutableCoor, buttonFixedCoor);
            MainWindow.MW.sliderPanel.Refresh();
        }
        #endregion

        #region Events
        #region TrackBar handlers
        /// <summary>
        /// Ignored while plCtrlBtnState is not empty or MainWindow.lrArrowPressed is set. A left
        /// press with a track loaded starts a drag; otherwise focus goes to the playlist when it
        /// has selected rows.
        /// </summary>
        public static void tbButton_MouseDown(object sender, MouseEventArgs e)
        {
            if (PlayerControlButton.plCtrlBtnState == String.Empty && !MainWindow.lrArrowPressed)
            {
                if (Player.track != null && e.Button == MouseButtons.Left)
                {
                    // Started through BeginInvoke, and only if the worker is idle, so events
                    // arriving while it is busy are dropped. grabbed is set here, so a release
                    // handled before the queued start still ends the drag.
                    if (!onClickWorker.IsBusy) { grabbed = true; MainWindow.MW.BeginInvoke((Action)(() => { if (!onClickWorker.IsBusy) onClickWorker.RunWorkerAsync(new object[3] { "trackBarButtonMouseDown", sender, e }); } )); }
                }
                else
                {
                    if (Playlist.playList.SelectedRows.Count > 0) { Playlist.focusOnPlayList(); }
                }
            }
        }

        /// <summary>
        /// Moves are dropped while the worker is busy. Each move is computed from the button's
        /// current spot, so skipped moves cost smoothness but do not add up to an error.
        /// </summary>
        public static void tbButton_MouseMove(object sender, MouseEventArgs e)
        {
            if (PlayerControlButton.plCtrlBtnState == String.Empty && grabbed)
            {
                if (Player.track != null && grabbed)
                {
                    // IsBusy is checked again inside the queued call because another start may
                    // have run in between, and RunWorkerAsync on a busy worker throws
                    // InvalidOperationException.
                    if (!onClickWorker.IsBusy) { MainWindow.MW.BeginInvoke((Action)(() => { if (!onClickWorker.IsBusy) onClickWorker.RunWorkerAsync(new object[3] { "trackBarButtonMouseMove", sender, e }); } )); }
                }
            }
        }

        public static void tbButton_MouseUp(object sender, MouseEventArgs e)
        {
            if (Player.track != null && grabbed) { if (!onClickWorker.IsBusy) { MainWindow.MW.BeginInvoke((Action)(() => { if (!onClickWorker.IsBusy) onClickWorker.RunWorkerAsync(new object[3] { "trackBarButtonMouseUp", sender, e }); } )); } }

            // Cleared even when the release event itself is dropped, so onClickWorker_Completed
            // can see that the drag ended and finish the seek.
            grabbed = false;
        }


        /// <summary>
        /// A press on the bar jumps the button under the cursor and starts a drag from there.
        /// </summary>
        public static void tbBar_MouseDown(object sender, MouseEventArgs e)
        {
            if (PlayerControlButton.plCtrlBtnState == String.Empty && !MainWindow.lrArrowPressed)
            {
                if (Player.track != null && e.Button == MouseButtons.Left) { if (!onClickWorker.IsBusy) { grabbed = true; MainWindow.MW.BeginInvoke((Action)(() => { if (!onClickWorker.IsBusy) onClickWorker.RunWorkerAsync(new object[3] { "trackBarBarMouseDown", sender, e }); } )); } }
            }
        }

        public static void tbBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (PlayerControlButton.plCtrlBtnState == String.Empty && grabbed)
            {
                if (Player.track != null && grabbed) { if (!onClickWorker.IsBusy) { MainWindow.MW.BeginInvoke((Action)(() => { if (!onClickWorker.IsBusy) onClickWorker.RunWorkerAsync(new object[3] { "trackBarBarMouseMove", sender, e }); } )); } }
            }
        }

        public static void tbBar_MouseUp(object sender, MouseEventArgs e)
        {
            if (Player.track != null && grabbed) { if (!onClickWorker.IsBusy) { MainWindow.MW.BeginInvoke((Action)(() => { if (!onClickWorker.IsBusy) onClickWorker.RunWorkerAsync(new object[3] { "trackBarBarMouseUp", sender, e }); } )); } }

            grabbed = false;
        }
        #endregion
        #endregion

        #region BackgroundWorker related methods
        /// <summary>
        /// Ends only when command becomes "leave"; any value other than "run" just sleeps each
        /// pass.
        /// </summary>
        public static void loopedWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Console.WriteLine("loopedWorker entered the loop");

            while(true)
            {
                if (command == "run")
                {
                    // Range times elapsed over song length, plus xOffset: a 200 px range, 30000 ms
                    // elapsed of 120000 and xOffset 10 give 60. Any failure, such as a zero song
                    // length or a result outside Int16, puts the button at 0.
                    try { tbButtonMutableCoor = Convert.ToInt16(((MainWindow.MW.slider.Width - MainWindow.MW.sliderButton.Width) * stopWatch.ElapsedMilliseconds / Player.currentSongLength) + TrackBar.xOffset); }
                    catch { tbButtonMutableCoor = 0; }

                    // command is tested again because a mouse-down may have set "sleep" meanwhile,
                    // and a report is sent only when the button actually has to move.
                    tbButtonMutableCoor = verifyTrackBarButtonPos(tbButtonMutableCoor, false); if (command == "run") { if (MainWindow.MW.sliderButton.Location.X != tbButtonMutableCoor) { loopedWorker.ReportProgress(1); } }

                    if (Player.track != null)
                    {
                        // A finished track pins the button to the right end even if the
                        // stopwatch-based position fell short.
                        if (Player.track.Finished)
                        {
                            if (tbButtonMutableCoor != MainWindow.MW.slider.Width - MainWindow.MW.sliderButton.Width)
                            {
                                tbButtonMutableCoor = MainWindow.MW.slider.Width - MainWindow.MW.sliderButton.Width;

                                loopedWorker.ReportProgress(1);
                            }
                        }
                    }
                }
                else if (command == "leave") { Console.WriteLine("loopedWorker left the loop"); break; }

                Thread.Sleep(delay);
            }
        }

        /// <summary>
        /// Runs on the UI thread; code 1 redraws from the shared coordinates.
        /// </summary>
        public static void loopedWorker_UpdateUI(object sender, ProgressChangedEventArgs e) { switch (e.ProgressPercentage) { case 1: updateTrackBar(tbButtonMutableCoor, tbButtonFixedCoor); break; } }

        /// <summary>
        /// Dispatches on the event name in the first element. Mouse events carry their
        /// MouseEventArgs third; shuttling carries a KeyEventArgs second.
        /// </summary>
        public static void onClickWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            args = (e.Argument as object[]);

            #region trackBarButtonMouseDown
            if ((args[0] as string) == "trackBarButtonMouseDown")
            {
                // Stopping the loop and the stopwatch first keeps the timer from moving the button
                // under the cursor during the drag.
                command = "sleep"; DisplayInfo.command = "sleep";
                stopWatch.Stop();
                
                // The drag starts from the button's current spot, and grabStartX records it for
                // the offset update on release.
                tbButtonMutableCoor = grabStartX = MainWindow.MW.sliderButton.Location.X;
            
                mouseLocation = (args[2] as MouseEventArgs).Location;
            }
            #endregion

            #region trackBarButtonMouseMove
            else if ((args[0] as string) == "trackBarButtonMouseMove")
            {
                // Any exception skips this move without a redraw.
                try
                {
                    // The cursor's distance from the grab point is added to the button's current
                    // x: grabbed at 6, now at 10, a button at 100 moves to 104.
                    tbButtonMutableCoor = MainWindow.MW.sliderButton.Location.X + ((args[2] as MouseEventArgs).Location.X - mouseLocation.X);

                    tbButtonMutableCoor = verifyTrackBarButtonPos(tbButtonMutableCoor, false);

                    // Only the time text is updated during the drag; the player is not moved until
                    // release.
                    timeText = DisplayInfo.getUpdatedTime((double)(tbButtonMutableCoor * Player.currentSongLength) / (MainWindow.MW.sliderPanel.Width - MainWindow.MW.sliderButton.Width), DisplayInfo.timeDesc);

                    onClickWorker.ReportProgress(1);
                }
                catch { Console.WriteLine("timeWorker exception: track = null"); }
            }
            #endregion

            else if ((args[0] as string) == "trackBarBarMouseDown")
            {
                command = "sleep"; DisplayInfo.command = "sleep";

                stopWatch.Stop();

                grabStartX = MainWindow.MW.sliderButton.Location.X;

                // Centers the button under the click, clamped at both ends: with a 10 px button, a
                // click at 3 puts it at 0, and a click at 50 puts it at 45.
                if((args[2] as MouseEventArgs).Location.X <= MainWindow.MW.sliderButton.Width / 2) { tbButtonMutableCoor = 0; }
                else if ((args[2] as MouseEventArgs).Location.X >= MainWindow.MW.slider.Width - MainWindow.MW.sliderButton.Width / 2) { tbButtonMutableCoor = MainWindow.MW.slider.Width - MainWindow.MW.sliderButton.Width; }
                else { tbButtonMutableCoor = (args[2] as MouseEventArgs).Location.X - MainWindow.MW.sliderButton.Width / 2; }

                mouseLocation.X = tbButtonMutableCoor;
                mouseLocation.Y = 0;

                // Code 2 redraws without changing the time text.
                onClickWorker.ReportProgress(2);
            }

            else if ((args[0] as string) == "trackBarBarMouseMove")
            {
                try
                {
                    // Unlike a button drag, the button centers on the cursor instead of keeping a
                    // grab point.
                    tbButtonMutableCoor = (args[2] as MouseEventArgs).Location.X - MainWindow.MW.sliderButton.Width / 2;

                    tbButtonMutableCoor = verifyTrackBarButtonPos(tbButtonMutableCoor, false);

                    timeText = DisplayInfo.getUpdatedTime((double)(tbButtonMutableCoor * Player.currentSongLength) / (MainWindow.MW.sliderPanel.Width - MainWindow.MW.sliderButton.Width), DisplayInfo.timeDesc);

                    onClickWorker.ReportProgress(1);
                }
                catch { Console.WriteLine("timeWorker exception: track = null"); }
            }

            else if ((args[0] as string) == "trackBarButtonMouseUp") { mouseUp(); onClickWorker.ReportProgress(3); }

            else if ((args[0] as string) == "trackBarBarMouseUp") { mouseUp(); }

            else if ((args[0] as string) == "shuttling")
            {
                // Sleeping the loop keeps it from redrawing while the offset and position change.
                command = "sleep";

                // Stays -1 for a key other than Left or Right, which moves one pixel left.
                int shuttleOffset = -1;

                if ((args[1] as KeyEventArgs).KeyData == Keys.Left) { shuttleOffset = -pixelsMovedOnShuttling; }
                else if ((args[1] as KeyEventArgs).KeyData == Keys.Right) { shuttleOffset = pixelsMovedOnShuttling; }

                // xOffset changes in both branches, so once playback runs, the looped formula
                // includes the step.
                xOffset += shuttleOffset;

                // Any failure, such as no track, sets the loop running again if it was left
                // asleep.
                try
                {
                    // While playing, the new spot comes from the stopwatch plus offset as in the
                    // loop, and updateXOffset trims the offset at the right end.
                    if (!Player.track.Paused)
                    {
                        tbButtonMutableCoor = Convert.ToInt16(((MainWindow.MW.slider.Width - MainWindow.MW.sliderButton.Width) * stopWatch.ElapsedMilliseconds / Player.currentSongLength) + TrackBar.xOffset);
                        tbButtonMutableCoor = verifyTrackBarButtonPos(tbButtonMutableCoor, true);

                        // At the left end the offset is cleared and the stopwatch restarted, so
                        // elapsed time again counts from the song start.
                        if (tbButtonMutableCoor == 0) { xOffset = 0; stopWatch.Restart(); }

                        Player.MoveSongTo(Convert.ToUInt64(tbButtonMutableCoor * Player.currentSongLength / (MainWindow.MW.slider.Width - MainWindow.MW.sliderButton.Width)));
                        timeText = DisplayInfo.getUpdatedTime(Player.track.PlayPosition, DisplayInfo.timeDesc);

                        // Invoke waits for the UI thread to show the time before the loop is set
                        // running again.
                        MainWindow.MW.Invoke((Action)(() => { MainWindow.MW.timeDisplay.Text = timeText; command = "run"; } ));
                    }
                    else
                    {
                        // While paused the stopwatch is frozen, so the button steps directly from
                        // where it is.
                        tbButtonMutableCoor += shuttleOffset;
                        tbButtonMutableCoor = verifyTrackBarButtonPos(tbButtonMutableCoor, true);

                        // Reset leaves the stopwatch stopped at zero until playback resumes;
                        // command stays "sleep" in this branch.
                        if (tbButtonMutableCoor == 0) { xOffset = 0; stopWatch.Reset(); }

                        Player.MoveSongTo(Convert.ToUInt64(tbButtonMutableCoor * Player.currentSongLength / (MainWindow.MW.slider.Width - MainWindow.MW.sliderButton.Width)));
                        timeText = DisplayInfo.getUpdatedTime(Player.track.PlayPosition, DisplayInfo.timeDesc);

                        MainWindow.MW.Invoke((Action)(() => { MainWindow.MW.timeDisplay.Text = timeText; updateTrackBar(tbButtonMutableCoor, tbButtonFixedCoor); } ));
                    }
                }
                catch { Console.WriteLine("track = null"); if (command == "sleep") command = "run"; }
            }
        }

        /// <summary>
        /// Runs on the UI thread: 1 redraws and shows timeText, 2 only redraws, 3 moves focus to
        /// the playlist after a button release.
        /// </summary>
        public static void onClickWorker_UpdateUI(object sender, ProgressChangedEventArgs e)
        {
            switch (e.ProgressPercentage)
            {
                case 1: updateTrackBar(tbButtonMutableCoor, tbButtonFixedCoor); MainWindow.MW.timeDisplay.Text = timeText; break;

                case 2: updateTrackBar(tbButtonMutableCoor, tbButtonFixedCoor); break;

                case 3: Playlist.focusOnPlayList(); break;
            }
        }

        public static void onClickWorker_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            // Move events that arrived while the worker was busy were dropped, including possibly
            // the mouse-up. If the drag or press has ended, the seek is finished here.
            if (!TrackBar.grabbed)
            {
                // A finished button drag also returns focus to the playlist when rows are
                // selected, as progress code 3 does on a normal release.
                if ((args[0] as string) == "trackBarButtonMouseMove" || (args[0] as string) == "trackBarButtonMouseDown") { mouseUp(); if (Playlist.playList.SelectedRows.Count > 0) { Playlist.focusOnPlayList(); } }
                else if ((args[0] as string) == "trackBarBarMouseMove" || (args[0] as string) == "trackBarBarMouseDown") { mouseUp(); }
            }
        }
        #endregion
    }
}
