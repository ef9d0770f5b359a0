/*
 * Adds songs to the playlist from two buttons: a left press and release starts addBgWkr, which
 * opens a file or folder dialog on the UI thread, drops oversized files, caps the total at the
 * playlist maximum, appends Song objects and shuffle indices, and then adds the rows. Values
 * computed off the UI thread reach addBgWkr_UpdateUI through the temp_ fields and progress codes 2
 * to 4, and code 1 restores the button and UI at the end. browseForFiles also serves the main
 * worker, which reports through MainBgWorker instead. Every step shares static fields, and the
 * release handlers start the worker only when it is idle.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using evdelix.Properties;
using System.IO;
using System.Linq;
using System.Threading;
using System.ComponentModel;

namespace evdelix {
    class Add : Button {
        /// <summary>
        /// Open-dialog filter made of description and pattern pairs joined by |, with a last entry
        /// that combines every pattern.
        /// </summary>
        public static readonly string fileFormats = "RIFF WAVE (*.wav)|*.wav|" +
                                                "Ogg Vorbis (*.ogg)|*.ogg|" +
                                                "MPEG-1 Audio Layer 3 (*.mp3)|*.mp3|" +
                                                "Free Lossless Audio Codec (*.flac)|*.flac|" +
                                                "Amiga Modules (*.mod)|*.mod|" +
                                                "Impulse Tracker (*.it)|*.it|" +
                                                "Scream Tracker 3 (*.s3d)|*.s3d|" +
                                                "Fast Tracker 2 (*.xm)|*.xm|" +
                                                "All supported formats|*.wav;*.ogg;*.mp3;*.flac;*.mod;*.it;*.s3d;*.xm";
        public static readonly string supportedExtensions = "Supported formats: WAV, OGG, MP3, FLAC, MOD, IT, S3D and XM.";

        private static readonly long MB_Limit = 725;
        /// <summary>
        /// 725 MB in bytes: 725 × 1024 × 1024 = 760,217,600. verifyFilesBySize drops any file
        /// larger than this.
        /// </summary>
        public static readonly long Bytes_Limit = MB_Limit * 1024 * 1024;

        /// <summary>
        /// Progress reporting must be on because the add path calls ReportProgress, which otherwise
        /// throws InvalidOperationException.
        /// </summary>
        public static BackgroundWorker addBgWkr = new BackgroundWorker() { WorkerReportsProgress = true };
        private static string arg = string.Empty;
        /// <summary>
        /// The temp_ fields carry values computed on the worker thread to addBgWkr_UpdateUI: the
        /// height is applied in case 2, and the scroll button values and info text in case 4.
        /// </summary>
        private static int temp_playlistHeight = -1;
        private static int temp_plScrollButtonHeight = -1;
        private static int temp_plScrollButtonY = -1;
        private static string temp_plInfoText = string.Empty;

        public static Add addFiles = null;
        public static Add addFolder = null;
        /// <summary>
        /// Holds "files" or "folder" while an add runs, which chooses the dialog in showDialog;
        /// case 1 of addBgWkr_UpdateUI resets it to empty.
        /// </summary>
        public static string addWhat = "";
        public static bool addWithPlayButton = false;
        /// <summary>
        /// Row count the playlist will reach after the add, as capped by verifyRowsCount;
        /// befAddRowsCount is the index of the first new row.
        /// </summary>
        public static int upperBound = -1;
        public static int befAddRowsCount = -1;
        public static string lastBrowsedFolderPath = string.Empty;

        /// <summary>
        /// Only the names "addFiles" and "addFolder" get mouse handlers; any other name gets just
        /// the shared paint and leave behaviour.
        /// </summary>
        public Add(string name, string tag, Image image) {
            PlayerControlButton.createButton(this, name, tag, image);

            // fixes flickering
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.Selectable, false);
            UpdateStyles();

            Paint += new PaintEventHandler(PlayerControlButton.PlayerControlButton_Paint);
            Leave += new EventHandler(PlayerControlButton.PlayerControlButton_Leave);
            if (name == "addFiles") {
                MouseEnter += new EventHandler(addFiles_MouseEnter);
                MouseDown += new MouseEventHandler(addFiles_MouseDown);
                MouseUp += new MouseEventHandler(addFiles_MouseUp);
            } else if (name == "addFolder") {
                MouseEnter += new EventHandler(addFolder_MouseEnter);
                MouseDown += new MouseEventHandler(addFolder_MouseDown);
                MouseUp += new MouseEventHandler(addFolder_MouseUp);
            }
        }

        public static bool browseForFiles(string activeBgWkr, bool withAutoPlay = false) {
            string[] files = null;
            DialogResult result = DialogResult.None;
            // Send runs the dialog on the UI thread and blocks until it closes, so result and
            // files are filled in before the next line runs.
            MainWindow.MW.syncro.Send(delegate (object callback) {
                showDialog(addWhat, ref result, ref files);
            }, null);

            if (result == DialogResult.OK) {
                // disabling ui elements.
                MainWindow.MW.Invoke(new Action(() => {
                    MainWindow.enableUiElements(false);
                }));
                // A folder with no supported files, or a choice made only of oversized files,
                // leaves the array empty and takes the warning branch below.
                files = verifyFilesBySize(files);
                if (files.Length > 0) {
                    Playlist.playlistBusy = true;
                    // Example: 3 rows and 5 new files give 8, which verifyRowsCount lowers if it
                    // exceeds Playlist.maxSongsInPlaylist.
                    upperBound = files.Length + Playlist.playList.Rows.Count;
                    upperBound = verifyRowsCount();
                    SearchWindow.mustRefresh = true;
                    bool letClearSelection = false;
                    // When rows exist but none is selected, the selection is cleared again after
                    // the new rows are added.
                    if (Playlist.playList.Rows.Count > 0 && Playlist.mySelectedRows.Count == 0) {
                        letClearSelection = true;
                    }
                    if (activeBgWkr == "main") {
                        MainBgWorker.playlistHeight = Playlist.calcNewPlaylistHeight(upperBound);
                        MainBgWorker.mainBgWorker.ReportProgress(1, "playlist");
                    } else if (activeBgWkr == "add") {
                        temp_playlistHeight = Playlist.calcNewPlaylistHeight(upperBound);
                        addBgWkr.ReportProgress(2);
                    }
                    // Taken before any row is added, so addRowsToPlaylist starts at the first new
                    // index. SONGS must be extended first, because the rows read their titles and
                    // lengths from it.
                    befAddRowsCount = Playlist.playList.Rows.Count;
                    // updating Song[] && ShuffleList
                    updateSongsAndShuffleLists(ref files, ref upperBound);
                    // Must run after SONGS has grown, since the scroll button size and position
                    // are computed from Playlist.SONGS.Count.
                    visiblePlScrollBarSettings(ref activeBgWkr, ref upperBound);
                    RepeatShuffle.randomizeShuffleList();
                    // Invoke waits for the rows to be added before the info text below is
                    // reported.
                    MainWindow.MW.Invoke(new Action(() => {
                        addRowsToPlaylist(ref withAutoPlay, ref letClearSelection);
                    }));
                    
                    // The main worker receives the text with code 6 and the add worker with code
                    // 4, which also clears playlistBusy.
                    if (activeBgWkr == "main") {
                        MainBgWorker.plInfoText = Playlist.getPlInfoText(Playlist.SONGS.Count);
                        MainBgWorker.mainBgWorker.
                            ReportProgress(6, "playlist");
                    }
                    else if (activeBgWkr == "add") {
                        temp_plInfoText = Playlist.getPlInfoText(Playlist.SONGS.Count);
                        addBgWkr.ReportProgress(4);
                    }
                } else {
                    // Nothing was added, so the UI is re-enabled, a warning is shown modally and
                    // false is returned.
                    MainWindow.MW.Invoke(new Action(() => {
                        MainWindow.enableUiElements(true);
                    }));
                    MainWindow.MW.syncro.
                        Send(delegate (object callback) {
                            WarningWindow.showWarningWindow(Playlist.nothingAdded);
                        }, null);
                    return false;
                }
                return true;
            } else {
                return false;
            }
        }
        /// <summary>
        /// Branches on addWhat; when addWhat holds neither value, result stays None. After a
        /// confirmed choice, the folder is remembered as the next starting place and the settings
        /// are written.
        /// </summary>
        public static void showDialog(string option, ref DialogResult result, ref string[] files) {
            MainWindow.MW.statusBarLabel.Text = "";
            if (addWhat == "files") {
                if ((result = MainWindow.MW.ofd.ShowDialog(MainWindow.MW)) == DialogResult.OK) {
                    files = MainWindow.MW.ofd.FileNames;
                    // The folder of the first chosen file becomes the starting folder for the next
                    // browse.
                    lastBrowsedFolderPath = new FileInfo(files[0]).DirectoryName;
                    MainWindow.MW.ofd.InitialDirectory = lastBrowsedFolderPath;
                    MainWindow.MW.fbd.SelectedPath = lastBrowsedFolderPath;
                    Program.writeSettingsToFile();
                }
            } else if (addWhat == "folder") {
                if ((result = MainWindow.MW.fbd.ShowDialog(MainWindow.MW)) == DialogResult.OK) { 
                    // Extensions are compared in lower case, so Song.MP3 matches; files with any
                    // other extension are dropped.
                    files = filesInTree(MainWindow.MW.fbd.SelectedPath).
                    Where(path => {
                        string s = path.ToLowerInvariant();
                        return s.EndsWith(".wav") || s.EndsWith(".ogg") || s.EndsWith(".mp3") || s.EndsWith(".flac") ||
                               s.EndsWith(".mod") || s.EndsWith(".it") || s.EndsWith(".s3d") || s.EndsWith(".xm");
                    }).ToArray();
                    lastBrowsedFolderPath = MainWindow.MW.fbd.SelectedPath;
                    MainWindow.MW.ofd.InitialDirectory = lastBrowsedFolderPath;
                    Program.writeSettingsToFile();
                }
            } 
        }
        /// <summary>
        /// The files of a folder and of its subfolders. A folder that may not be read is left out
        /// with its subfolders, and the rest are still searched.
        /// </summary>
        internal static System.Collections.Generic.IEnumerable<string> filesInTree(string folder) {
            string[] files;
            try {
                files = Directory.GetFiles(folder);
            } catch (UnauthorizedAccessException) {
                return new string[0];
            }
            // Concat and SelectMany are deferred, so subfolders are only read while the result is
            // enumerated, which here happens in ToArray in showDialog.
            return files.Concat(Directory.GetDirectories(folder).SelectMany(filesInTree));
        }
        internal static string[] verifyFilesBySize(string[] files) {
            var myfileList = new System.Collections.Generic.List<string>(files);
            // Walks backwards so that RemoveAt never shifts an index still to be checked; a file
            // exactly at the limit is kept.
            for (int i = myfileList.Count - 1; i >= 0; i--) {
                if (new FileInfo(myfileList[i]).Length > Bytes_Limit) {
                    myfileList.RemoveAt(i);
                }
            }
            return myfileList.ToArray();
        }
        internal static void addRowsToPlaylist(ref bool withAutoPlay, ref bool letClearSelection) {
            // Covers indices befAddRowsCount to upperBound - 1, so SONGS must already hold those
            // entries.
            for (int i = befAddRowsCount; i < upperBound; i++) {
                TimeSpan time = TimeSpan.FromMilliseconds(Playlist.SONGS[i].ms);
                // The cells are the song index, an empty cell, the 1-based number with a dot, the
                // title, the length cut to whole seconds, and another empty cell. For example,
                // 185,400 ms becomes 0 h 3 min 5 s.
                Playlist.playList.Rows.Add(i, "", (i + 1).ToString() + ".", Playlist.SONGS[i].title,
                    new TimeSpan(time.Hours, time.Minutes, time.Seconds), "");
                // The selection is cleared once, after the last row, when autoplay was asked for
                // or when the existing rows had no selection.
                if (i == upperBound - 1) {
                    if (withAutoPlay || letClearSelection) {
                        Playlist.playList.ClearSelection();
                    }
                }
            }
        }
        internal static int verifyRowsCount() {
            // Example: with a maximum of 500, 490 rows and 20 new files give 510, so the limit
            // warning is shown modally and 500 is both stored and returned.
            if (upperBound > Playlist.maxSongsInPlaylist) {
                MainWindow.MW.Invoke(new Action(() => {
                    // The status text is cleared while the warning is up and set to "Wait ..."
                    // after it closes, since adding goes on.
                    MainWindow.MW.statusBarLabel.Text = string.Empty;
                }));
                MainWindow.MW.syncro.
                            Send(delegate (object callback) {
                                WarningWindow.showWarningWindow(Playlist.limitMessage);
                            }, null);
                MainWindow.MW.Invoke(new Action(() => {
                    MainWindow.MW.statusBarLabel.Text = "Wait ...";
                }));
                return upperBound = Playlist.maxSongsInPlaylist;
            }
            return upperBound;
        }
        internal static void updateSongsAndShuffleLists(ref string[] files, ref int upperBound) {
            int l = 0;
            // Starts at the current row count, which equals befAddRowsCount. Files past the cap
            // are never read because the loop stops at upperBound.
            for (int i = Playlist.playList.Rows.Count; i < upperBound; i++) {
                Playlist.SONGS.Add(new Song(files[l++]));
                // Indices are appended only when settings[0] is on and a shuffle list already
                // exists; browseForFiles reshuffles right after.
                if (Program.settings[0] && RepeatShuffle.shuffleList.Count > 0) {
                    RepeatShuffle.shuffleList.Add(i);
                }
            }
        }
        /// <summary>
        /// Above maxRowsVisible, the worker asks the UI to narrow the playlist for the scroll bar
        /// and computes the scroll button's size and position. Otherwise the full width is set at
        /// once through Invoke.
        /// </summary>
        internal static void visiblePlScrollBarSettings(ref string activeBgWkr, ref int upperBound) {
            if (upperBound > Playlist.maxRowsVisible) {
                if (activeBgWkr == "main") {
                    MainBgWorker.mainBgWorker.ReportProgress(2, "playlist");
                    MainBgWorker.plScrollButtonHeight = PlScroll.calcScrollButtonHeight(Playlist.SONGS.Count);
                    MainBgWorker.number2 = PlScroll.calcAfterScrollProperButtonPos(Playlist.SONGS.Count, MainBgWorker.plScrollButtonHeight);
                } else if (activeBgWkr == "add") {
                    addBgWkr.ReportProgress(3);
                    temp_plScrollButtonHeight = PlScroll.calcScrollButtonHeight(Playlist.SONGS.Count);
                    temp_plScrollButtonY = PlScroll.calcAfterScrollProperButtonPos(Playlist.SONGS.Count, temp_plScrollButtonHeight);
                }
            } else {
                MainWindow.MW.Invoke(new Action(() => {
                    Playlist.playList.Width = Playlist.playlistNoScrollWidth;
                    Playlist.playList.Refresh();
                }));
            }
        }

        public static void addFilesPress() {
            PlayerControlButton.updatePlayerCtrlButton("button", "addfiles", -1);
        }
        public static void addFilesRelease() {
            PlayerControlButton.updatePlayerCtrlButton("button + label", "addfiles", 1);
            // A second release while an add runs does nothing. BeginInvoke posts the start, so it
            // runs after this mouse event finishes.
            if (!addBgWkr.IsBusy) {
                addWhat = "files";
                MainWindow.MW.BeginInvoke(new Action(() => {
                    addBgWkr.RunWorkerAsync("addfiles");
                }));
            }
        }
        public static void addFolderPress() {
            PlayerControlButton.updatePlayerCtrlButton("button", "addfolder", -1);
        }
        public static void addFolderRelease() {
            PlayerControlButton.updatePlayerCtrlButton("button + label", "addfolder", 1);
            // Same as addFilesRelease, with "folder" as the dialog choice.
            if (!addBgWkr.IsBusy) {
                addWhat = "folder";
                MainWindow.MW.BeginInvoke(new Action(() => {
                    addBgWkr.RunWorkerAsync("addfolder");
                }));
            }
        }

        /// <summary>
        /// Worker entry point. The argument "addfiles" or "addfolder" loses its "add" prefix to
        /// give addWhat. When WinShown is off, bg switches the view first, and the 400 ms sleep
        /// lets that finish before the dialog opens.
        /// </summary>
        public static void addBgWkr_DoWork(object sender, DoWorkEventArgs e) {
            arg = e.Argument as string;
            if (arg == "addfiles" || arg == "addfolder") {
                bool playlistWasHidden = false;
                // Read before bg runs, so the pause depends on whether the view is about to be
                // switched.
                if (!Program.settings[(int)DictKeys.WinShown]) {
                    playlistWasHidden = true;
                }

                addWhat = arg.Remove(0, 3);
                MainWindow.MW.Invoke(new Action(bg));
                if (playlistWasHidden) {
                    Thread.Sleep(400);
                }
                browseForFiles("add");
                // Reported whatever the dialog result, so the button and UI are restored.
                addBgWkr.ReportProgress(1);
            }
        }
        public static void addBgWkr_UpdateUI(object sender, ProgressChangedEventArgs e) {
            switch (e.ProgressPercentage) {
                case 1: {
                        // Uses addWhat to name the button, so addWhat must still hold its value
                        // here; it is cleared a few lines below.
                        PlayerControlButton.updatePlayerCtrlButton("button", "add" + addWhat, 0);
                        Playlist.setSortedStatusToNone();
                        MainWindow.enableUiElements(true);
                        addWhat = "";
                        MainWindow.MW.tabKeyOn(false);
                        break;
                    }
                case 2: {
                        Playlist.playList.Height = temp_playlistHeight;
                        Playlist.playList.Refresh();
                        break;
                    }
                case 3: {
                        // Narrows the list by the scroll bar's width less one pixel to make room
                        // for the bar.
                        Playlist.playList.Width = Playlist.playlistNoScrollWidth - (MainWindow.MW.scrollBar.Width - 1);
                        Playlist.playList.Refresh();
                        break;
                    }
                case 4: {
                        // The scroll bar is shown only when the list outgrows the visible rows,
                        // using the values stored in visiblePlScrollBarSettings.
                        if (Playlist.playList.Rows.Count > Playlist.maxRowsVisible) {
                            PlScroll.setScrollButtonHeight(temp_plScrollButtonHeight);
                            PlScroll.updatePlScroll(0, temp_plScrollButtonY);
                            PlScroll.showScrollBar(true);
                        }
                        Playlist.updatePlInfo(temp_plInfoText);
                        // Sorting is offered only when there are two or more songs.
                        if (Playlist.SONGS.Count >= 2) {
                            TopMenu.showSortDropDownMenu(true);
                        } else {
                            TopMenu.showSortDropDownMenu(false);
                        }
                        // Ends the busy state that browseForFiles set before adding.
                        Playlist.playlistBusy = false;
                        break;
                    }
            }
        }

        public static void addFiles_MouseEnter(object sender, EventArgs e) {
            // Each mouse handler does nothing while the UI is blocked.
            if (MainWindow.UI_Blocked) {
                return;
            }
            PlayerControlButton.updatePlayerCtrlButton("label", "addfiles", 0);
        }
        public static void addFiles_MouseDown(object sender, MouseEventArgs e) {
            if (MainWindow.UI_Blocked) {
                return;
            }
            // A press is taken only from the idle state; a press with any button other than left
            // resets the button's look instead.
            if (PlayerControlButton.plCtrlBtnState == string.Empty) {
                if (e.Button == MouseButtons.Left) {
                    PlayerControlButton.plCtrlBtnState = "mousePressed";
                    addFilesPress();
                } else {
                    PlayerControlButton.plCtrlBtnState = string.Empty;
                    PlayerControlButton.PlayerControlButton_Leave(sender, null);
                }
            }
        }
        public static void addFiles_MouseUp(object sender, MouseEventArgs e) {
            if (MainWindow.UI_Blocked) {
                return;
            }
            // Only a left release after a recorded press starts the add; any other release just
            // restores the look.
            if (e.Button == MouseButtons.Left && PlayerControlButton.plCtrlBtnState == "mousePressed") {
                
                PlayerControlButton.plCtrlBtnState = string.Empty;
                addFilesRelease();
            } else {
                PlayerControlButton.PlayerControlButton_Leave(sender, null);
            }
        }
        public static void addFolder_MouseEnter(object sender, EventArgs e) {
            if (MainWindow.UI_Blocked) {
                return;
            }
            PlayerControlButton.updatePlayerCtrlButton("label", "addfolder", 0);
        }
        /// <summary>
        /// Mirrors addFiles_MouseDown for the folder button.
        /// </summary>
        public static void addFolder_MouseDown(object sender, MouseEventArgs e) {
            if (MainWindow.UI_Blocked) {
                return;
            }
            if (PlayerControlButton.plCtrlBtnState == string.Empty) {
                if (e.Button == MouseButtons.Left) {
                    PlayerControlButton.plCtrlBtnState = "mousePressed";
                    addFolderPress();
                } else {
                    PlayerControlButton.plCtrlBtnState = string.Empty;
                    PlayerControlButton.PlayerControlButton_Leave(sender, null);
                } 
            }
        }
        /// <summary>
        /// Mirrors addFiles_MouseUp for the folder button.
        /// </summary>
        public static void addFolder_MouseUp(object sender, MouseEventArgs e) {
            if (MainWindow.UI_Blocked) {
                return;
            }
            if (e.Button == MouseButtons.Left && PlayerControlButton.plCtrlBtnState == "mousePressed") {
                
                PlayerControlButton.plCtrlBtnState = string.Empty;
                addFolderRelease();
            } else {
                PlayerControlButton.PlayerControlButton_Leave(sender, null);
            }
        }
        /// <summary>
        /// Runs on the UI thread from addBgWkr_DoWork and switches the view only when WinShown is
        /// off.
        /// </summary>
        private static void bg() {
            if (!Program.settings[(int)DictKeys.WinShown]) { 
                TopMenu.togglePlaylist_Scenario();
            }
        }
    }
}
