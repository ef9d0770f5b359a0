/*
 * Drives playback commands off the UI thread through one BackgroundWorker: play, pause, stop,
 * previous, next, end of track and playlist loading. mainBgWorker_DoWork reads the command string,
 * picks a scenario, drives Player and the TrackBar stopwatch through playBack, and stores what the
 * UI needs in static fields. It then calls ReportProgress with a step number and a group name.
 * mainBgWorker_UpdateUI switches on the same group and number and applies those fields to the
 * playlist, display and control buttons. The fields are the only channel between the two, so each
 * must be set before the matching ReportProgress.
 */
namespace evdelix
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;

    internal static class MainBgWorker
    {
        /// <summary>
        /// WorkerReportsProgress must stay true, since BackgroundWorker.ReportProgress throws
        /// InvalidOperationException otherwise.
        /// </summary>
        public static BackgroundWorker mainBgWorker = new BackgroundWorker {WorkerReportsProgress = true};

        /// <summary>
        /// The last command received. It stays set after DoWork, and the "button" group passes it
        /// to the control button update.
        /// </summary>
        public static string arg = string.Empty;

        /// <summary>
        /// Read only by the "playlist" group. Nothing in this class writes this field, so the code
        /// that reports those steps must fill it first.
        /// </summary>
        public static int plScrollButtonHeight = -1;
        /// <summary>
        /// First row to scroll the playlist to, or -1 for no scroll. Steps 3 and 8 of "multiple"
        /// read it and reset it after use.
        /// </summary>
        public static int fdsr = -1;
        public static string songTitle = string.Empty;
        /// <summary>
        /// Read only by step 6 of "playlist". It must be filled before that step is reported.
        /// </summary>
        public static string plInfoText = string.Empty;
        /// <summary>
        /// Playlist row of the song being started, resumed or stopped.
        /// </summary>
        public static int rowIndex = -1;
        /// <summary>
        /// Its meaning depends on the scenario that set it. When switching songs it is the previous
        /// row, whose marker step 8 hides. When starting or resuming it is a first-displayed row
        /// that steps 1 and 2 scroll to. -1 means none.
        /// </summary>
        public static int number2 = -1;
        /// <summary>
        /// Read only by step 1 of "playlist". It must be set before that step is reported.
        /// </summary>
        public static int playlistHeight = -1;
        /// <summary>
        /// Whether a track was loaded before the switch. Step 8 shows the new row's marker
        /// differently when it was not.
        /// </summary>
        public static bool trackWasLoaded = false;
        public static string songTotalTime = string.Empty;

        /// <summary>
        /// Stops the current track and clears playback state. With no track loaded it only reports
        /// step 4 of "playlist", which gives the playlist focus again. When
        /// Program.playbackOnClosing is "paused" or "playing", the stop is part of closing and the
        /// application exits afterwards.
        /// </summary>
        public static void stopScenario()
        {
            if (Player.track != null)
            {
                playbackBgWkrs(false);

                Player.stoppingForGood = true;

                if (Playlist.playList.Rows.Count > 0)
                {
                    // Saved before currentlyPlaying is reset to -1 below, so step 6 can still find
                    // the row whose marker it hides.
                    rowIndex = Playlist.findRowIndex(Player.currentlyPlaying);
                }

                TrackBar.resetTrackBarVars("all");

                // Step 6 turns the button back to play, hides the time and title, and hides the
                // marker on rowIndex.
                mainBgWorker.ReportProgress(6, "multiple");

                playBack("stop");
                RepeatShuffle.shuffleList.Clear();
                Player.currentlyPlaying = -1;

                if (Program.playbackOnClosing == "paused" || Program.playbackOnClosing == "playing")
                {
                    Playlist.playList.ClearSelection();
                    Thread.Sleep(250);

                    // Invoke blocks this worker until the UI thread has run the block. Saving the
                    // playlist and settings is skipped while the UI is blocked, but
                    // Application.Exit runs either way.
                    MainWindow.MW.Invoke(
                        new Action(
                            () =>
                                {
                                    if (!MainWindow.UI_Blocked)
                                    {
                                        MainWindow.MW.Hide();
                                        Program.writePlaylistToFile();
                                        Program.writeSettingsToFile();
                                    }

                                    Application.Exit();
                                }));
                }
            }
            else
            {
                mainBgWorker.ReportProgress(4, "playlist");
            }
        }

        /// <summary>
        /// Restarts playback on the playlist's current row. number2 keeps the old row so its marker
        /// can be hidden, and rowIndex is the new row. If the file is missing, a warning is shown
        /// and playback is left unchanged.
        /// </summary>
        private static void stopAndPlayScenario()
        {
            Console.WriteLine("stopAndPlayScenario");

            number2 = Playlist.findRowIndex(Player.currentlyPlaying);
            rowIndex = Playlist.playList.CurrentRow.Index;

            // Cell 0 holds the song's index into Playlist.SONGS. It is read through
            // Convert.ToInt16, so it must fit in a 16-bit integer.
            if (!fileExists(Convert.ToInt16(Playlist.playList.Rows[rowIndex].Cells[0].Value)))
            {
                // The warning goes through MainWindow.MW.syncro. The method then returns before
                // currentlyPlaying or any display field changes.
                MainWindow.MW.syncro.Send(
                    delegate
                        {
                            WarningWindow.showWarningWindow(Playlist.noFileMessage);
                        }, 
                    null);
                return;
            }

            Player.currentlyPlaying = Convert.ToInt16(Playlist.playList.Rows[rowIndex].Cells[0].Value);

            // A scroll target is computed only when the playlist has more rows than fit and the
            // new row is off the visible page; otherwise -1 leaves the view alone. With 10 visible
            // rows and 25 rows, a row already on screen gives -1, and one off screen gets the row
            // calcFdsr returns for centring it.
            if (Playlist.playList.Rows.Count > Playlist.maxRowsVisible)
            {
                if (Playlist.rowOnCurrentPage(rowIndex))
                {
                    fdsr = -1;
                }
                else
                {
                    fdsr = Playlist.calcFdsr("centerCurrentRow", rowIndex, Keys.None);
                }
            }
            else
            {
                fdsr = -1;
            }

            if (DisplayInfo.timeDesc)
            {
                // The song's ms value is formatted by getUpdatedTime only when
                // DisplayInfo.timeDesc is set.
                songTotalTime = DisplayInfo.getUpdatedTime(Playlist.SONGS[Player.currentlyPlaying].ms, false);
            }

            songTitle = DisplayInfo.getSongTitle();
            TrackBar.resetTrackBarVars("all");

            // Reported before the restart. Step 8 hides the marker at number2 and shows it at
            // rowIndex.
            mainBgWorker.ReportProgress(8, "multiple");

            playBack("restart");
            playbackBgWkrs(true);
        }

        /// <summary>
        /// Moves to the previous or next song chosen by Player.getNewRowAndSongIndex, which returns
        /// [row, song index] with -1 for none. stoppedByItself is true when the track ended on its
        /// own. In that case any situation where moving is not possible ends in stopScenario, while
        /// a user request only refocuses the playlist through step 4 of "playlist".
        /// </summary>
        private static void tryGoingToNewSongScenario(string direction, bool stoppedByItself)
        {
            if (!Playlist.playlistBusy)
            {
                Console.WriteLine("tryGoingToNewSongScenario");
                int[] newRowAndSongIndex = Player.getNewRowAndSongIndex(
                    direction, Playlist.findRowIndex(Player.currentlyPlaying));
                // A song was found but its file is missing. The user is warned, and playback stops
                // only if the track ended on its own; a manual skip leaves the current track
                // playing.
                if (newRowAndSongIndex[1] != -1 && !fileExists(newRowAndSongIndex[1]))
                {
                    MainWindow.MW.syncro.Send(
                        delegate
                            {
                                WarningWindow.showWarningWindow(Playlist.noFileMessage);
                            }, 
                        null);
                    if (stoppedByItself)
                        stopScenario();
                    return;
                }

                if (newRowAndSongIndex[0] != -1 && newRowAndSongIndex[1] != -1)
                {
                    Console.WriteLine("Going to new song allowed!");
                    // Captured before currentlyPlaying changes so step 8 can tell a fresh start
                    // from a switch.
                    trackWasLoaded = Player.track != null;
                    number2 = Playlist.findRowIndex(Player.currentlyPlaying);
                    rowIndex = newRowAndSongIndex[0];
                    Player.currentlyPlaying = newRowAndSongIndex[1];

                    if (Playlist.playList.Rows.Count > Playlist.maxRowsVisible)
                    {
                        if (Playlist.rowOnCurrentPage(rowIndex))
                        {
                            fdsr = -1;
                        }
                        else
                        {
                            fdsr = Playlist.calcFdsr("centerCurrentRow", rowIndex, Keys.None);
                        }
                    }
                    else
                    {
                        fdsr = -1;
                    }

                    if (DisplayInfo.timeDesc)
                    {
                        songTotalTime = DisplayInfo.getUpdatedTime(Playlist.SONGS[Player.currentlyPlaying].ms, false);
                    }

                    songTitle = DisplayInfo.getSongTitle();
                    Console.WriteLine(TrackBar.grabbed);

                    if (!TrackBar.grabbed)
                    {
                        TrackBar.resetTrackBarVars("all");
                    }
                    else
                    {
                        TrackBar.resetTrackBarVars("withoutfirst");
                    }

                    mainBgWorker.ReportProgress(8, "multiple");
                    playBack("restart");
                    playbackBgWkrs(true);
                }
                else if (!stoppedByItself)
                {
                    Console.WriteLine("Going to new song not allowed!");
                    mainBgWorker.ReportProgress(4, "playlist");
                }
                else
                {
                    stopScenario();
                }
            }
            else if (!stoppedByItself)
            {
                Console.WriteLine("Going to new song not allowed!");
                mainBgWorker.ReportProgress(4, "playlist");
            }
            else
            {
                stopScenario();
            }
        }

        /// <summary>
        /// Pairs each player call with the TrackBar stopwatch. "start" resumes counting from the
        /// stored elapsed time and "pause" stops it while keeping the time. "stop" and "restart"
        /// set it back to zero. Any other string does nothing.
        /// </summary>
        private static void playBack(string whatToDo)
        {
            switch (whatToDo)
            {
                case "start":
                    Player.Play();
                    TrackBar.stopWatch.Start();
                    break;
                case "stop":
                    // The window and tray titles are reset on the UI thread through Invoke before
                    // the player stops.
                    MainWindow.MW.Invoke(
                        new Action(
                            () =>
                                {
                                    MainWindow.MW.Text = "AwesomePlayer";
                                    MainWindow.MW.systemTray.Text = "AwesomePlayer";
                                }));
                    Player.Stop();
                    TrackBar.stopWatch.Reset();
                    break;
                case "pause":
                    Player.Pause();
                    TrackBar.stopWatch.Stop();
                    break;
                case "restart":
                    TrackBar.stopWatch.Reset();
                    Player.Stop();
                    Player.Play();
                    // While the track bar is grabbed, the stopwatch stays stopped at zero; it is
                    // not started here.
                    if (!TrackBar.grabbed)
                    {
                        TrackBar.stopWatch.Start();
                    }

                    break;
            }
        }

        /// <summary>
        /// true starts the track bar and time loops. false only sets both command fields to "leave"
        /// and stops nothing directly.
        /// </summary>
        public static void playbackBgWkrs(bool option)
        {
            if (option)
            {
                // The loops start when neither is busy, or when they were told to leave and may
                // still be finishing. A loop still running sees "run" and goes on, so neither is
                // started twice.
                if (!DisplayInfo.timeWorker.IsBusy && !TrackBar.loopedWorker.IsBusy || TrackBar.command == "leave")
                {
                    TrackBar.command = "run";
                    DisplayInfo.command = "run";
                    Console.WriteLine("loopedWorker and timeWorker fired");

                    // BeginInvoke queues each start on the UI thread without waiting, and IsBusy
                    // is checked again when it runs.
                    MainWindow.MW.BeginInvoke(new Action(() => { if (!TrackBar.loopedWorker.IsBusy) TrackBar.loopedWorker.RunWorkerAsync(); }));
                    MainWindow.MW.BeginInvoke(new Action(() => { if (!DisplayInfo.timeWorker.IsBusy) DisplayInfo.timeWorker.RunWorkerAsync(); }));
                }
            }
            else
            {
                TrackBar.command = "leave";
                DisplayInfo.command = "leave";
            }
        }

        /// <summary>
        /// -1 is the "no song" value and returns false before SONGS is indexed. Any other value
        /// must be a valid index into SONGS.
        /// </summary>
        public static bool fileExists(int songIndex)
        {
            if (songIndex == -1)
            {
                return false;
            }

            if (!File.Exists(Playlist.SONGS[songIndex].path))
            {
                return false;
            }

            return true;
        }

        public static void mainBgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // e.Argument must be a non-null string, because Contains is called on the result of
            // the as cast.
            arg = e.Argument as string;

            // "play", "playdoubleclick" and "playenter" all take this branch. The other commands
            // below are matched exactly.
            if (arg.Contains("play"))
            {
                if (Playlist.playList.Rows.Count > 0)
                {
                    // With a track playing and not paused, any play command restarts playback on
                    // the current row.
                    if (Player.track != null && !Player.track.Paused)
                    {
                        stopAndPlayScenario();
                    }
                    else if (Player.track == null && Playlist.mySelectedRows.Count > 0)
                    {
                        // More than one selected row is refused with step 9, which keeps the play
                        // button and refocuses the playlist. With exactly one, the current row is
                        // played.
                        if (Playlist.mySelectedRows.Count > 1)
                        {
                            mainBgWorker.ReportProgress(9, "multiple");
                        }
                        else
                        {
                            Player.currentlyPlaying = Convert.ToInt16(Playlist.playList.CurrentRow.Cells[0].Value);

                            if (!fileExists(Player.currentlyPlaying))
                            {
                                mainBgWorker.ReportProgress(9, "multiple");
                                Player.currentlyPlaying = -1;
                                MainWindow.MW.syncro.Send(
                                    delegate
                                        {
                                            WarningWindow.showWarningWindow(Playlist.noFileMessage);
                                        }, 
                                    null);
                                return;
                            }

                            if (DisplayInfo.timeDesc)
                            {
                                songTotalTime = DisplayInfo.getUpdatedTime(Playlist.SONGS[Player.currentlyPlaying].ms, false);
                            }

                            songTitle = DisplayInfo.getSongTitle();
                            mainBgWorker.ReportProgress(1, "display");
                            rowIndex = Playlist.findRowIndex(Player.currentlyPlaying);

                            // Here number2 is a scroll target, not an old row. Step 1 scrolls to
                            // it and resets it.
                            if (Playlist.rowOnCurrentPage(rowIndex))
                            {
                                number2 = -1;
                            }
                            else
                            {
                                number2 = Playlist.calcFdsr("centerCurrentRow", rowIndex, Keys.None);
                            }

                            mainBgWorker.ReportProgress(1, "multiple");
                            playBack("start");
                            playbackBgWkrs(true);
                        }
                    }
                    else if (Player.track == null && Playlist.playList.SelectedRows.Count == 0)
                    {
                        // With nothing loaded and nothing selected, the song picked as "next" is
                        // played. If none is found, nothing is reported and nothing changes.
                        int[] newRowAndSongIndex = Player.getNewRowAndSongIndex(
                            "next", Playlist.findRowIndex(Player.currentlyPlaying));
                        if (newRowAndSongIndex[0] != -1 && newRowAndSongIndex[1] != -1)
                        {
                            Player.currentlyPlaying = newRowAndSongIndex[1];
                            if (!fileExists(Player.currentlyPlaying))
                            {
                                mainBgWorker.ReportProgress(9, "multiple");
                                Player.currentlyPlaying = -1;
                                MainWindow.MW.syncro.Send(
                                    delegate
                                        {
                                            WarningWindow.showWarningWindow(Playlist.noFileMessage);
                                        }, 
                                    null);
                                return;
                            }

                            if (DisplayInfo.timeDesc)
                            {
                                songTotalTime = DisplayInfo.getUpdatedTime(Playlist.SONGS[Player.currentlyPlaying].ms, false);
                            }

                            songTitle = DisplayInfo.getSongTitle();
                            rowIndex = newRowAndSongIndex[0];

                            if (Playlist.rowOnCurrentPage(rowIndex))
                            {
                                number2 = -1;
                            }
                            else
                            {
                                number2 = Playlist.calcFdsr("centerCurrentRow", rowIndex, Keys.None);
                            }

                            mainBgWorker.ReportProgress(2, "multiple");
                            playBack("restart");
                            playbackBgWkrs(true);
                        }
                    }
                    else if (Player.track != null && Player.track.Paused)
                    {
                        // While paused, plain "play" resumes where playback stopped. A
                        // double-click or Enter restarts on the current row, with arg set back to
                        // "play" first.
                        if (arg == "play")
                        {
                            rowIndex = Playlist.findRowIndex(Player.currentlyPlaying);
                            if (Playlist.rowOnCurrentPage(rowIndex))
                            {
                                number2 = -1;
                            }
                            else
                            {
                                number2 = Playlist.calcFdsr("centerCurrentRow", rowIndex, Keys.None);
                            }

                            mainBgWorker.ReportProgress(1, "multiple");
                            playBack("start");
                            playbackBgWkrs(true);
                        }
                        else if (arg == "playdoubleclick" || arg == "playenter")
                        {
                            arg = "play";
                            stopAndPlayScenario();
                        }
                    }
                }
                else if (Playlist.playList.Rows.Count == 0 && Player.track == null)
                {
                    // With an empty playlist and no track, play opens a file browser instead. If
                    // the WinShown setting hides the playlist panel, the panel is shown first, and
                    // only then is there a 400 ms pause.
                    var playlistWasHidden = false;

                    if (!Program.settings[(int)DictKeys.WinShown])
                    {
                        playlistWasHidden = true;
                    }

                    Add.addWhat = "files";

                    mainBgWorker.ReportProgress(1, "button");
                    MainWindow.MW.Invoke(
                        new Action(() => { if (!Program.settings[(int)DictKeys.WinShown]) TopMenu.togglePlaylist_Scenario(); }));

                    if (playlistWasHidden)
                    {
                        Thread.Sleep(400);
                    }

                    // When browseForFiles returns true, the first song is played. Step 4 follows
                    // either way: it restores the add button, enables the UI unless a song is
                    // loading, and clears playlistBusy.
                    if (Add.browseForFiles("main", true))
                    {
                        int[] newRowAndSongIndex = Player.getNewRowAndSongIndex("next", -1);
                        rowIndex = newRowAndSongIndex[0];

                        if (Playlist.rowOnCurrentPage(rowIndex))
                        {
                            fdsr = -1;
                        }
                        else
                        {
                            fdsr = Playlist.calcFdsr("centerCurrentRow", rowIndex, Keys.None);
                        }

                        Player.currentlyPlaying = newRowAndSongIndex[1];

                        if (DisplayInfo.timeDesc)
                        {
                            songTotalTime = DisplayInfo.getUpdatedTime(Playlist.SONGS[Player.currentlyPlaying].ms, false);
                        }

                        songTitle = DisplayInfo.getSongTitle();
                        mainBgWorker.ReportProgress(3, "multiple");
                        playBack("start");
                        playbackBgWkrs(true);
                    }

                    mainBgWorker.ReportProgress(4, "multiple");
                }
                else if (Playlist.playList.Rows.Count == 0 && Player.track != null && Player.track.Paused)
                {
                    // When the playlist has been emptied but a paused track remains, that track
                    // still resumes.
                    mainBgWorker.ReportProgress(5, "multiple");
                    playBack("start");
                    playbackBgWkrs(true);
                }
            }
            else
            {
                if (arg == "pause")
                {
                    playbackBgWkrs(false);
                    playBack("pause");
                    mainBgWorker.ReportProgress(7, "multiple");
                }
                else if (arg == "stop")
                {
                    stopScenario();
                }
                else if (arg == "prev" || arg == "next")
                {
                    // With no track and exactly one selected row, prev and next move the selection
                    // instead of changing songs.
                    if (Player.track == null && Playlist.mySelectedRows.Count == 1)
                    {
                        Playlist.loopedSelecting(arg);
                        mainBgWorker.ReportProgress(5, "playlist");
                    }
                    else
                    {
                        tryGoingToNewSongScenario(arg, false);
                    }
                }
                else if (arg == "stoppedbyitself")
                {
                    // The next song follows automatically only while plCtrlBtnState is empty; any
                    // other state stops playback instead.
                    if (PlayerControlButton.plCtrlBtnState == string.Empty)
                    {
                        tryGoingToNewSongScenario("next", true);
                    }
                    else
                    {
                        stopScenario();
                    }
                }
                else if (arg == "loadingPlaylist")
                {
                    // The playlist is loaded on this worker. Step 7 of "playlist" then shows or
                    // hides the panel.
                    MainWindow.MW.firstPlaylistLoading();
                    mainBgWorker.ReportProgress(7, "playlist");
                }
            }
        }

        /// <summary>
        /// Applies the step reported by DoWork. Each of the groups "multiple", "playlist", "button"
        /// and "display" numbers its own steps, and a pair not listed here does nothing.
        /// </summary>
        public static void mainBgWorker_UpdateUI(object sender, ProgressChangedEventArgs e)
        {
            switch (e.UserState as string)
            {
                case "multiple":
                    switch (e.ProgressPercentage)
                    {
                        case 1:
                            // The label is updated along with the button only when the status bar
                            // shows statusBarText[2].
                            PlayerControlButton.updatePlayerCtrlButton(
                                MainWindow.MW.statusBarLabel.Text
                                == PlayerControlButton.statusBarText[2]
                                    ? "button + label"
                                    : "button", 
                                "pause", 
                                1);
                            PlayPause.play_pause.Tag = "pause";

                            Playlist.updatePlaybackRow(rowIndex, "show", true, -1);

                            // number2 is a scroll target here, set by the play branches. It is
                            // reset to -1 once used.
                            if (number2 != -1)
                            {
                                Playlist.playList.FirstDisplayedScrollingRowIndex = number2;
                                number2 = -1;
                            }

                            break;
                        case 2:
                            if (number2 != -1)
                            {
                                Playlist.playList.FirstDisplayedScrollingRowIndex = number2;
                                number2 = -1;
                            }

                            DisplayInfo.updateSongTitle(songTitle);
                            DisplayInfo.resetTimeDisplay();
                            PlayerControlButton.updatePlayerCtrlButton("button", "pause", 0);
                            Playlist.updatePlaybackRow(rowIndex, "show", true, rowIndex);
                            PlayPause.play_pause.Tag = "pause";

                            break;
                        case 3:
                            if (fdsr != -1)
                            {
                                Playlist.playList.FirstDisplayedScrollingRowIndex = fdsr;
                                fdsr = -1;
                            }

                            DisplayInfo.updateSongTitle(songTitle);
                            DisplayInfo.resetTimeDisplay();
                            Playlist.updatePlaybackRow(rowIndex, "show", true, rowIndex);
                            PlayerControlButton.updatePlayerCtrlButton(
                                MainWindow.MW.statusBarLabel.Text
                                == PlayerControlButton.statusBarText[2]
                                    ? "button + label"
                                    : "button", 
                                "pause", 
                                1);
                            PlayPause.play_pause.Tag = "pause";

                            break;
                        case 4:
                            // Add.addWhat is read here and then cleared, so this order must stay.
                            PlayerControlButton.updatePlayerCtrlButton("button", "add" + Add.addWhat, 0);
                            Playlist.setSortedStatusToNone();

                            if (!Player.loadingSong)
                            {
                                MainWindow.enableUiElements(true);
                            }

                            Playlist.playlistBusy = false;
                            Add.addWhat = string.Empty;

                            MainWindow.MW.tabKeyOn(false);

                            break;
                        case 5:
                            PlayerControlButton.updatePlayerCtrlButton(
                                MainWindow.MW.statusBarLabel.Text
                                == PlayerControlButton.statusBarText[2]
                                    ? "button + label"
                                    : "button", 
                                "pause", 
                                0);
                            PlayPause.play_pause.Tag = "pause";

                            break;
                        case 6:
                            // Playback has ended. The label is updated too when the status bar
                            // shows either statusBarText[2] or statusBarText[3].
                            PlayerControlButton.updatePlayerCtrlButton(
                                MainWindow.MW.statusBarLabel.Text
                                    == PlayerControlButton.statusBarText[2]
                                    || MainWindow.MW.statusBarLabel.Text
                                    == PlayerControlButton.statusBarText[3]
                                        ? "button + label"
                                        : "button", 
                                "play", 
                                0);
                            PlayPause.play_pause.Tag = "play";

                            TrackBar.updateTrackBar(TrackBar.tbButtonMutableCoor, TrackBar.tbButtonFixedCoor);
                            DisplayInfo.hideTimeDisplay();
                            DisplayInfo.hideSongDisplay();

                            if (Playlist.playList.Rows.Count > 0)
                            {
                                if (!TrackBar.grabbed)
                                {
                                    Playlist.updatePlaybackRow(rowIndex, "hide", true, -1);
                                }
                                else
                                {
                                    Playlist.updatePlaybackRow(rowIndex, "hide", false, -1);
                                }
                            }

                            break;
                        case 7:
                            PlayerControlButton.updatePlayerCtrlButton(
                                MainWindow.MW.statusBarLabel.Text == PlayerControlButton.statusBarText[3]
                                    ? "button + label"
                                    : "button", 
                                "play", 
                                1);
                            PlayPause.play_pause.Tag = "play";

                            Playlist.focusOnPlayList(-1, -1);

                            break;
                        case 8:
                            // The view scrolls only while the user is not working the playlist: no
                            // dragged row, no modifier key, no pressed mouse button, no open menu
                            // and no grabbed scroll button. Otherwise fdsr keeps its value.
                            if (Playlist.rowGrabbed == -1 && Control.ModifierKeys == Keys.None && !Playlist.plMousePressed
                                && fdsr != -1 && PlMenu.plMenu == null && !PlScroll.plScrollGrabbed)
                            {
                                Playlist.playList.FirstDisplayedScrollingRowIndex = fdsr;
                                fdsr = -1;
                            }

                            if (!TrackBar.grabbed)
                            {
                                DisplayInfo.resetTimeDisplay();
                            }

                            PlayerControlButton.updatePlayerCtrlButton(
                                MainWindow.MW.statusBarLabel.Text
                                == PlayerControlButton.statusBarText[2]
                                    ? "button + label"
                                    : "button", 
                                "pause", 
                                1);
                            PlayPause.play_pause.Tag = "pause";

                            DisplayInfo.updateSongTitle(songTitle);

                            // number2 is the previous row here. Its marker is hidden before the
                            // new row's marker is shown.
                            Playlist.updatePlaybackRow(number2, "hide", false, -1);

                            if (trackWasLoaded)
                            {
                                if (!TrackBar.grabbed)
                                {
                                    Playlist.updatePlaybackRow(rowIndex, "show", true, -1);
                                }
                                else
                                {
                                    Playlist.updatePlaybackRow(rowIndex, "show", false, -1);
                                }
                            }
                            else
                            {
                                // With no track loaded before, rowIndex is also passed as the
                                // fourth argument, as in steps 2 and 3, which also start from
                                // nothing.
                                Playlist.updatePlaybackRow(rowIndex, "show", true, rowIndex);
                            }

                            break;
                        case 9:
                            PlayerControlButton.updatePlayerCtrlButton(
                                MainWindow.MW.statusBarLabel.Text == PlayerControlButton.statusBarText[3]
                                    ? "button + label"
                                    : "button", 
                                "play", 
                                0);
                            Playlist.focusOnPlayList(-1, -1);

                            break;
                    }

                    break;
                case "playlist":
                    switch (e.ProgressPercentage)
                    {
                        case 1:
                            Playlist.playList.Height = playlistHeight;
                            Playlist.playList.Refresh();

                            break;
                        case 2:
                            // Narrows the playlist by the scroll bar width less one pixel. For
                            // example, a playlistNoScrollWidth of 400 with a 12-pixel scroll bar
                            // gives 389.
                            Playlist.playList.Width = Playlist.playlistNoScrollWidth
                                                      - (MainWindow.MW.scrollBar.Width - 1);
                            Playlist.playList.Refresh();

                            break;
                        case 3:
                            break;
                        case 4:
                            Playlist.focusOnPlayList(-1, -1);

                            break;
                        case 5:
                            Playlist.focusOnPlayList(rowIndex, -1);

                            break;
                        case 6:
                            // The scroll bar appears only when there are more rows than
                            // maxRowsVisible, and number2 sets its position.
                            if (Playlist.playList.Rows.Count > Playlist.maxRowsVisible)
                            {
                                PlScroll.setScrollButtonHeight(plScrollButtonHeight);
                                PlScroll.updatePlScroll(0, number2);
                                PlScroll.showScrollBar(true);
                            }

                            Playlist.updatePlInfo(plInfoText);

                            // Sorting is offered only when there are two or more songs.
                            if (Playlist.SONGS.Count >= 2)
                            {
                                TopMenu.showSortDropDownMenu(true);
                            }
                            else
                            {
                                TopMenu.showSortDropDownMenu(false);
                            }

                            Playlist.playlistBusy = false;

                            break;
                        case 7:
                            // WinShown decides whether the playlist panel is shown after
                            // loading.
                            if (!Program.settings[(int)DictKeys.WinShown])
                            {
                                Playlist.playList.ClearSelection();
                                Playlist.playList.Hide();
                                MainWindow.MW.plInfo.Hide();
                                TopMenu.showSortDropDownMenu(false);
                            }
                            else
                            {
                                Playlist.playList.Show();
                                MainWindow.MW.plInfo.Show();

                                if (Playlist.SONGS.Count >= 2)
                                {
                                    TopMenu.showSortDropDownMenu(true);
                                }
                                else
                                {
                                    TopMenu.showSortDropDownMenu(false);
                                }
                            }

                            break;
                    }

                    break;
                case "button":
                    if (e.ProgressPercentage == 1)
                    {
                        // Two updates: first with the current command, then the add-button state
                        // with the label, passing 1 as the third argument.
                        PlayerControlButton.updatePlayerCtrlButton("button + label", arg, 0);
                        PlayerControlButton.updatePlayerCtrlButton("button + label", "add" + Add.addWhat, 1);
                    }

                    break;
                case "display":
                    if (e.ProgressPercentage == 1)
                    {
                        DisplayInfo.updateSongTitle(songTitle);
                        DisplayInfo.resetTimeDisplay();
                    }

                    break;
            }
        }
    }
}
