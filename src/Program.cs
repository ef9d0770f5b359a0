/*
 * Keeps the player's saved state in two text files and starts the application.
 * readSettingsFromFile loads seven on/off flags, two volume slider positions and a last browsed
 * folder into shared statics; when the file is missing or broken it falls back to defaults and
 * rewrites the file. readPlaylistFromFile loads one song path per line into plSongsPaths. Main
 * runs both reads before MainWindow is created, and the write methods save the same formats back.
 * Helper methods test and center window positions, close forms on Escape and dump state to the
 * console. On system suspend the window hands the stop button's tag to the main background worker
 * and minimizes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace evdelix
{
    static class Program
    {
        /// <summary>
        /// Relative paths, so both files are resolved against the process's current working
        /// directory.
        /// </summary>
        public static readonly string settingsFilePath = "settings.txt";
        public static readonly string playlistFilePath = "playlist.txt";

        /// <summary>
        /// Song paths read from playlist.txt, one entry per line, empty lines included.
        /// </summary>
        public static List<string> plSongsPaths = new List<string>();

        /// <summary>
        /// writeSettingsToFile and readSettingsFromFile keep this order as one digit per flag.
        /// </summary>
        public static bool[] settings = new bool[7];    //array of settings [shuffle, repeat, pauseOnMinimize, mute, minimizeToSysTray, timeDesc, winShown]

        public static bool firstWinActivation = true; // To prevent first activation of SearchWindow when MainWindow is brought down from tray.

        public static bool tabKeyOn = true;  // On new song starts (tabKeyOn == false) -> scrollBar changes its position -> CellEnter event is automatically called (cell_Enter(); method) 
                                            // -> this would make MainWindow.MW.ActiveControl = playList and that's not desired -> tabKeyOn makes sure MainWindow.MW.ActiveControl = playList only via hitting <Tab> key.

        #region OnClosing related
        public static string playbackOnClosing = null;
        #endregion

        /// <summary>
        /// The file has four lines in this order: flag digits, volume position, previous volume
        /// position, folder path. A read that gets past the parsing ends by writing the file again,
        /// so a replaced folder path or default values are saved back.
        /// </summary>
        public static void readSettingsFromFile()       // Reading settingsFilePath file (settings.txt).
        {
            StreamReader reader = null;

            try
            {
                // Only FileNotFoundException is handled here; other open failures propagate out of
                // this method.
                reader = new StreamReader(settingsFilePath);
            }
            catch (FileNotFoundException)
            {
                Console.WriteLine("File to read not found.");

                //Initializing booleans to default values.

                for (int i = 0; i < settings.Length - 1; i++) { settings[i] = false; }
                // The loop stops one short of the end, so every flag but the last one, WinShown,
                // starts false.
                settings[(int)DictKeys.WinShown] = true;
                
                Volume.volumeButtonPos = 0;
                Mute.prevVolumeButtonPos = -1;

                // The desktop folder is the fallback start folder here and when a stored path no
                // longer exists.
                Add.lastBrowsedFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                // Writing at once leaves a valid file for the next start.
                writeSettingsToFile(); return;
            }

            // Each character is one flag digit, e.g. "0100011" means repeat on, timeDesc on,
            // WinShown on. A missing line makes switches null and the loop below throws, which the
            // catch below takes as a broken file.
            string switches = reader.ReadLine();  // Shuffle, Repeat, PauseOnMinimize, Mute, MinimizeToSysTray, TimeDesc, WinShown

            // ReadLine returns null past the end, and Convert.ToInt16 turns a null string into 0,
            // so missing volume lines read as 0 instead of failing.
            string volumePos = reader.ReadLine();  // VolumeButtonPos

            string prevVolumePos = reader.ReadLine();  // prevVolumeButtonPos

            string folderPath = reader.ReadLine();  // lastBrowsedFolderPath

            try
            {
                // Each digit's numeric value becomes a flag, nonzero meaning true. A line shorter
                // than seven characters leaves the later flags unchanged; a longer one indexes
                // past the array and lands in the catch.
                for (int i = 0; i < switches.Length; i++) { settings[i] = Convert.ToBoolean(char.GetNumericValue(switches[i])); }
                // Text that is not a number or lies outside the Int16 range throws here and sends
                // the file to the catch.
                Volume.volumeButtonPos = Convert.ToInt16(volumePos);
                Mute.prevVolumeButtonPos = Convert.ToInt16(prevVolumePos);
            }
            catch (Exception)
            {
                // An empty or broken file is dropped, and the start goes on as with no file.
                reader.Close();
                // After the delete, the recursive call hits FileNotFoundException, so it sets
                // defaults and writes a new file; it recurses only once.
                File.Delete(settingsFilePath);
                readSettingsFromFile(); return;
            }

            // Directory.Exists is false for a null path, so a missing fourth line also falls back
            // to the desktop.
            if (Directory.Exists(folderPath)) { Add.lastBrowsedFolderPath = folderPath; }
            else { Add.lastBrowsedFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop); }

            reader.Close();

            writeSettingsToFile();
        }

        /// <summary>
        /// Overwrites the file in the four-line format readSettingsFromFile expects; with only
        /// WinShown set, the first line is 0000001.
        /// </summary>
        public static void writeSettingsToFile()    // Writing settings to settingsFilePath file (settings.txt).
        {
            StreamWriter writer = new StreamWriter(settingsFilePath);

            string switches = "";

            // Convert.ToInt16 of a bool gives 1 or 0, so every flag becomes exactly one digit.
            for (int i = 0; i < settings.Length; i++) { switches += Convert.ToInt16(settings[i]).ToString(); }

            writer.WriteLine(switches);
            writer.WriteLine(Volume.volumeButtonPos);
            writer.WriteLine(Mute.prevVolumeButtonPos);
            writer.WriteLine(Add.lastBrowsedFolderPath);

            writer.Close();
        }

        /// <summary>
        /// When the file is missing it is created through writePlaylistToFile and plSongsPaths is
        /// left as it was; otherwise the list is replaced by the file's lines.
        /// </summary>
        public static void readPlaylistFromFile()   // Reading playlistFilePath file (playlist.txt).
        {
            StreamReader reader = null;

            try
            {
                reader = new StreamReader(playlistFilePath);
            }
            catch (FileNotFoundException)
            {
                Console.WriteLine("File to read not found.");

                writePlaylistToFile();

                return;
            }

            // Cleared first so a repeated call does not append the earlier entries again.
            plSongsPaths.Clear();

            string oneLine = "";

            while ((oneLine = reader.ReadLine()) != null) { plSongsPaths.Add(oneLine); }

            reader.Close();
        }

        /// <summary>
        /// Paths are saved in the grid's current row order, so any sorting of playList carries into
        /// the file; each row's first cell holds an index into SONGS. With no songs the file is
        /// truncated to empty.
        /// </summary>
        public static void writePlaylistToFile()   // Writing playlist to playlistFilePath file (playlist.txt).
        {
            StreamWriter writer = new StreamWriter(playlistFilePath);

            if (Playlist.SONGS.Count > 0)
            {
                foreach (DataGridViewRow row in Playlist.playList.Rows) { writer.WriteLine(Playlist.SONGS[Convert.ToInt16(row.Cells[0].Value)].path); }
            }
            else { writer.Write(""); }

            writer.Close();
        }

        #region KeyDown related
        /// <summary>
        /// Shared KeyDown handler for other forms. KeyData includes modifiers, so only a plain
        /// Escape closes and Shift+Escape does nothing; the sender must be the Form itself.
        /// </summary>
        public static void closingOtherWindowsWithEscape(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Escape) { Form fm = sender as Form; fm.Close(); }
        }
        #endregion

        #region WindowsMoving related
        /// <summary>
        /// Returns the x and y results against the primary screen's working area. With "before" the
        /// current bounds are tested. With "after" the x and width are those the window will have
        /// after switching between its two widths around the same center: if the widths were 500
        /// and 800, a 500-wide window at x 300 is tested as 800 wide at x 150.
        /// </summary>
        public static bool[] ifWinOnScreen(Form win, string beforeOrAfterAnim)
        {
            bool[] fits = new bool[2];                      // fits[0] = result for x axis, fits[1] = result for y axis

            // These stay -1 when the mode or the width matches no branch, which makes the x check
            // fail.
            int win_x = -1, win_y = -1, win_width = -1;

            win_y = win.Location.Y;
            int win_height = win.Height;

            if (beforeOrAfterAnim == "before")
            {
                win_x = win.Location.X;
                win_width = win.Width;
            }
            else if (beforeOrAfterAnim == "after")
            {
                if (win.Width == MainWindow.noPlaylistWinWidth)
                {
                    win_x = win.Location.X - (MainWindow.withPlaylistWinWidth - MainWindow.noPlaylistWinWidth) / 2;
                    win_width = MainWindow.withPlaylistWinWidth;
                }
                else if (win.Width == MainWindow.withPlaylistWinWidth)
                {
                    win_x = win.Location.X + (MainWindow.withPlaylistWinWidth - MainWindow.noPlaylistWinWidth) / 2;
                    win_width = MainWindow.noPlaylistWinWidth;
                }
            }

            // Checking if the win (from x) is outside the screen area.

            if (win_x < 0 || win_x + win_width > Screen.PrimaryScreen.WorkingArea.Width) { fits[0] = false; }  // Win exceeding x axis.
            else { fits[0] = true; }

            // Checking if the win (from y) is outside the screen area.

            if (win_y < 0 || win_y + win_height > Screen.PrimaryScreen.WorkingArea.Height) { fits[1] = false; }  // Win exceeding y axis.
            else { fits[1] = true; }

            return fits;
        }

        /// <summary>
        /// Centers on the primary screen's full bounds, not its working area. "x" or "y" keeps the
        /// other coordinate; any other string leaves both at -1 and moves the window to (-1, -1).
        /// </summary>
        public static void centerWin(Form win, string axesToCenter)
        {
            int x = -1, y = -1;

            if (axesToCenter == "xy")
            {
                x = Screen.PrimaryScreen.Bounds.Width / 2 - win.Width / 2;
                y = Screen.PrimaryScreen.Bounds.Height / 2 - win.Height / 2;
            }
            else if (axesToCenter == "x") { x = Screen.PrimaryScreen.Bounds.Width / 2 - win.Width / 2; y = win.Location.Y; }
            else if (axesToCenter == "y") { x = win.Location.X; y = Screen.PrimaryScreen.Bounds.Height / 2 - win.Height / 2; }

            // Invoke runs the move on MainWindow's UI thread and waits for it, so this can be
            // called from a background worker.
            MainWindow.MW.Invoke((Action)(() => { win.Location = new Point(x, y); } ));
        }
        #endregion

        #region Debugging
        /// <summary>
        /// Debug dumps: each clears the console and prints current shared state without changing
        /// it.
        /// </summary>
        public static void windowVariablesToConsole()
        {
            Console.Clear();

            Console.WriteLine("WINDOW SETTINGS:\n");

            Console.WriteLine("screen_width = {0}px\nscreen_height = {1}px", Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
            Console.WriteLine("window_width = {0}px\nwindow_height = {1}px", MainWindow.MW.Width, MainWindow.MW.Height);

            Console.WriteLine("\nplayListHeight = {0}", Playlist.playList.Height);
            Console.WriteLine("plScrollButtonHeight = {0}", MainWindow.MW.scrollButton.Height);
            Console.WriteLine("volumeButtonPos = {0}", Volume.volumeButtonPos);
            Console.WriteLine("prevVolumeButtonPos = {0}", Mute.prevVolumeButtonPos);

            if (MainWindow.MW.ActiveControl != null) { Console.WriteLine("\nactiveControl = {0}", MainWindow.MW.ActiveControl.Name); }
            else { Console.WriteLine("\nactiveControl = null"); }

            Console.WriteLine("UI_Blocked = {0}", MainWindow.UI_Blocked);
            Console.WriteLine("useWaitCursor = {0}", MainWindow.MW.UseWaitCursor);

            Console.WriteLine("TrackBarGrabbed = {0}", TrackBar.grabbed);
            Console.WriteLine("plScrollGrabbed = {0}", PlScroll.plScrollGrabbed);
            Console.WriteLine("volumeBarGrabbed = {0}", Volume.mouseDown);

            if (PlayerControlButton.plCtrlBtnState == String.Empty) { Console.WriteLine("PlayerControlButtonState = String.Empty"); }
            else { Console.WriteLine("PlayerControlButtonState = {0}", PlayerControlButton.plCtrlBtnState); }

            Console.WriteLine("plScrollBarVisible = {0}", MainWindow.MW.scrollBar.Visible);
        }

        public static void programVariablesToConsole()
        {
            Console.Clear();

            Console.WriteLine("PROGRAM SETTINGS:");

            Console.WriteLine("\ntabKeyOn = {0}", tabKeyOn);

            // Reads flags by position, in the order given in the settings field comment.
            Console.WriteLine("mute = {0}", settings[3]);
            Console.WriteLine("shuffle = {0}", settings[0]);
            Console.WriteLine("repeat = {0}", settings[1]);
            Console.WriteLine("pauseOnMinimize = {0}", settings[2]);
            Console.WriteLine("minimizeToSystemTray = {0}", settings[4]);
            Console.WriteLine("timeDesc = {0}", settings[5]);

            Console.WriteLine("\nbackToPlaying = {0}", Player.backToPlaying);
            Console.WriteLine("stoppingForGood = {0}", Player.stoppingForGood);

            Console.WriteLine("lastBrowsedFolderPath = {0}", Add.lastBrowsedFolderPath);
            Console.WriteLine("SearchWindow.activePhrase = {0}", SearchWindow.activePhrase);
            Console.WriteLine("enterPressed = {0}", MainWindow.enterPressed);
            Console.WriteLine("lrArrowPressed = {0}", MainWindow.lrArrowPressed);

            Console.WriteLine("SearchWindow.mustRefresh = {0}", SearchWindow.mustRefresh);
            
            Console.WriteLine("\nTrackBar.command = {0}", TrackBar.command);
            Console.WriteLine("DisplayInfo.command = {0}", DisplayInfo.command);
        }

        public static void playListVariablesToConsole()
        {
            Console.Clear();

            Console.WriteLine("PLAYLIST SETTINGS:");

            Console.WriteLine("\nnumOfSongsInSongsList = {0}", Playlist.SONGS.Count);
            Console.WriteLine("currentlyPlaying = {0}", Player.currentlyPlaying);
            Console.WriteLine("firstDisplayedScrollingRowIndex = {0}", Playlist.playList.FirstDisplayedScrollingRowIndex);
            if (Playlist.playList.CurrentCell != null) { Console.WriteLine("currentRow = {0}", Playlist.playList.CurrentCell.RowIndex); }
            else { Console.WriteLine("currentRow = null"); }
            
            Console.WriteLine("rowGrabbed = {0}", Playlist.rowGrabbed);
            Console.WriteLine("plMousePressed = {0}", Playlist.plMousePressed);
            Console.WriteLine("playlistBusy = {0}", Playlist.playlistBusy);
            Console.WriteLine("loadingSong = {0}", Player.loadingSong);
            Console.WriteLine("canScroll = {0}", Playlist.canScroll);
            Console.WriteLine("mouseOverPlaylist = {0}", Playlist.mouseOverPlaylist);

            Console.WriteLine("\nshuffleList_count = {0}", RepeatShuffle.shuffleList.Count);
            Console.WriteLine("plSongsPaths_count = {0}", plSongsPaths.Count);
            Console.WriteLine("play_pauseButtonTag = {0}", PlayPause.play_pause.Tag.ToString());

            if (Playlist.playList.SortedColumn != null) { Console.WriteLine("sortedByColumn = {0}", Playlist.playList.SortedColumn.Name); }
            else { Console.WriteLine("sortedByColumn = null"); }

            Console.WriteLine("plSortOrder = {0}", Playlist.playList.SortOrder.ToString());
            
            Console.WriteLine("playlistWidth = {0}", Playlist.playList.Width);
        }
        
        public static void listsToConsole()
        {
            Console.Clear();

            Console.WriteLine("LISTS:\n");

            Console.WriteLine("mySelectedRows:");
            foreach (int i in Playlist.mySelectedRows) { Console.Write(i + " "); }

            Console.WriteLine("\n\nshuffleList:");
            foreach (int i in RepeatShuffle.shuffleList) { Console.Write(i + " "); }
        }
        #endregion

        #region BringSystemFromStandby related
        /// <summary>
        /// SystemEvents raises this off the UI thread, so BeginInvoke queues the work on MainWindow
        /// without waiting. On Suspend the stop button's tag is passed to the main background
        /// worker and the window is minimized; resume and status changes are ignored.
        /// </summary>
        private static void OnPowerChange(object s, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            switch (e.Mode)
            {
                case Microsoft.Win32.PowerModes.Resume:
                case Microsoft.Win32.PowerModes.StatusChange:
                    break;

                case Microsoft.Win32.PowerModes.Suspend:

                    MainWindow.MW.BeginInvoke((Action)(() => { MainBgWorker.mainBgWorker.RunWorkerAsync(Stop.stop.Tag.ToString()); MainWindow.MW.WindowState = FormWindowState.Minimized; } ));

                    break;
            }
        }
        #endregion

        /// <summary>
        /// Windows Forms requires a single-threaded apartment for its COM-based parts such as
        /// dialogs and the clipboard.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // The handler is static, and SystemEvents keeps it registered for the whole process.
            Microsoft.Win32.SystemEvents.PowerModeChanged += OnPowerChange;

            // Both files are loaded before MainWindow is constructed, so settings and plSongsPaths
            // are already filled when it starts.
            readSettingsFromFile();
            readPlaylistFromFile();

            MainWindow.MW = new MainWindow();
            Application.Run(MainWindow.MW);
        }
    }
}
