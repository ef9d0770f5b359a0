using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using evdelix.Properties;

namespace evdelix
{
    /// <summary>
    /// The main window. It builds the controls that the static classes reach through MW, joins the
    /// background workers and the handlers to them, and saves the playlist and settings on closing.
    /// </summary>
    class MainWindow : Form
    {
        public static MainWindow MW = null;
        public static bool UI_Blocked = false;
        public static bool playlist_animating = false;
        public static bool enterPressed = false;
        public static bool lrArrowPressed = false;
        public static readonly Color lightBlue = Color.FromArgb(204, 229, 255);
        /// <summary>
        /// prev_x is the left edge of the button columns, spacing1 the gap between two buttons and
        /// spacing2 the top of the first button row, under the menu.
        /// </summary>
        public static readonly int prev_x = 10;
        public static readonly int spacing1 = 5;
        public static readonly int spacing2 = 35;
        public static readonly int noPlaylistWinWidth = 341;
        public static readonly int withPlaylistWinWidth = 757;

        public SynchronizationContext syncro;
        public OpenFileDialog ofd = new OpenFileDialog();
        public FolderBrowserDialog fbd = new FolderBrowserDialog();
        public NotifyIcon systemTray = new NotifyIcon();
        public Label statusBarLabel = new Label();
        public Label songLabel = new Label();
        public Label timeDisplay = new Label();
        public Label plInfo = new Label();
        public Label volumeLabel = new Label();
        public Label volumeValue = new Label();
        public Panel backPlayListPanel = new Panel();
        public Panel positionVolumePanel = new Panel();
        public Panel sliderPanel = new Panel();
        public Panel slider = new Panel();
        public Panel slider2 = new Panel();
        public Panel sliderButton = new Panel();
        public Panel scrollBar = new Panel();
        public Panel scrollButton = new Panel();
        public Panel volumePanel = new Panel();
        public Panel volumeBar = new Panel();
        public Panel volumeButton = new Panel();
        public Panel volumeLevelBar = new Panel();

        public MainWindow()
        {
            // The buttons place themselves from MW's panels, so MW is set before they are built.
            MW = this;
            syncro = new WindowsFormsSynchronizationContext();
            SuspendLayout();
            //
            // topMenu
            //
            TopMenu.topMenu = new TopMenu();
            TopMenu.pauseOnMinimize.Checked = Program.settings[2];
            TopMenu.minimizeToSystemTrayToolStripMenuItem.Checked = Program.settings[4];
            // The items keep the sizes that TopMenu gives them, which the bar's width is made of.
            foreach (ToolStripItem item in TopMenu.topMenu.Items) item.AutoSize = false;
            Controls.Add(TopMenu.topMenu);
            MainMenuStrip = TopMenu.topMenu;
            //
            // positionVolumePanel: the song label, the track bar with the time under it, and the
            // volume bar with its label.
            //
            positionVolumePanel.Location = new Point(prev_x, spacing2 + 75 + 10);
            positionVolumePanel.Size = new Size(315, 70);
            songLabel.AutoSize = true;
            songLabel.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 238);
            songLabel.Location = new Point(0, 5);
            sliderPanel.Location = new Point(0, 28);
            sliderPanel.Size = new Size(240, 10);
            slider.BackColor = Color.White;
            slider.Cursor = Cursors.Hand;
            slider.Size = sliderPanel.Size;
            // slider2 is the played part of the bar. Disabled, it hands its clicks to slider.
            slider2.BackColor = Playlist.playlistBackColor;
            slider2.Enabled = false;
            slider2.Size = new Size(0, slider.Height);
            sliderButton.BackColor = Color.Black;
            sliderButton.Cursor = Cursors.Hand;
            sliderButton.Size = new Size(slider.Height, slider.Height);
            slider.Controls.Add(slider2);
            sliderPanel.Controls.Add(sliderButton);
            sliderPanel.Controls.Add(slider);
            timeDisplay.AutoSize = true;
            timeDisplay.Cursor = Cursors.Hand;
            timeDisplay.Font = new Font("Tahoma", 9F, FontStyle.Bold, GraphicsUnit.Point, 238);
            timeDisplay.Location = new Point(0, 45);
            timeDisplay.Visible = false;
            volumePanel.Location = new Point(255, 5);
            volumePanel.Size = new Size(12, 60);
            volumeBar.BackColor = Color.White;
            volumeBar.Cursor = Cursors.Hand;
            volumeBar.Size = volumePanel.Size;
            volumeButton.BackColor = Color.Black;
            volumeButton.Size = new Size(12, 10);
            // volumeLevelBar is the filled part under the button. Disabled, it hands its clicks
            // to volumeBar.
            volumeLevelBar.BackColor = Playlist.playlistBackColor;
            volumeLevelBar.Enabled = false;
            volumeLevelBar.Size = volumeBar.Size;
            volumeBar.Controls.Add(volumeButton);
            volumeBar.Controls.Add(volumeLevelBar);
            volumePanel.Controls.Add(volumeBar);
            volumeLabel.AutoSize = true;
            volumeLabel.Location = new Point(272, 12);
            volumeLabel.Text = "Volume";
            volumeValue.AutoSize = true;
            volumeValue.Location = new Point(0, 32);
            positionVolumePanel.Controls.AddRange(new Control[] { songLabel, sliderPanel, timeDisplay, volumePanel, volumeLabel, volumeValue });
            Controls.Add(positionVolumePanel);
            //
            // The nine control buttons, in the order that PlayerControlButton.createButton needs.
            //
            PrevNext.prev = new PrevNext("prev", "prev", Resources.prevImage);
            PlayPause.play_pause = new PlayPause("play_pause", "play", Resources.playImage);
            Stop.stop = new Stop("stop", "stop", Resources.stopImage);
            PrevNext.next = new PrevNext("next", "next", Resources.nextImage);
            Add.addFiles = new Add("addFiles", "addfiles", Resources.addFilesImage);
            Add.addFolder = new Add("addFolder", "addfolder", Resources.addFolderImage);
            Mute.mute = new Mute("mute", "mute", Program.settings[3] ? Resources.muteImageOn : Resources.muteImage);
            RepeatShuffle.shuffle = new RepeatShuffle("shuffle", "shuffle", Program.settings[0] ? Resources.shuffleImageOn : Resources.shuffleImage);
            RepeatShuffle.repeat = new RepeatShuffle("repeat", "repeat", Program.settings[1] ? Resources.repeatImageOn : Resources.repeatImage);
            Controls.AddRange(new Control[] { PrevNext.prev, PlayPause.play_pause, Stop.stop, PrevNext.next, Add.addFiles, Add.addFolder, Mute.mute, RepeatShuffle.shuffle, RepeatShuffle.repeat });
            //
            // backPlayListPanel: the playlist with the custom scroll bar at its right.
            //
            backPlayListPanel.BackColor = Playlist.playlistBackColor;
            backPlayListPanel.Location = new Point(335, 25);
            backPlayListPanel.Size = new Size(Playlist.playlistNoScrollWidth, Playlist.maxPlayListHeight + 20);
            Playlist.playList = new Playlist();
            scrollBar.BackColor = Color.Gray;
            scrollBar.Location = new Point(Playlist.playlistNoScrollWidth - 12, 20);
            scrollBar.Size = new Size(12, Playlist.maxPlayListHeight);
            scrollBar.Visible = false;
            scrollButton.BackColor = Color.White;
            scrollButton.Size = new Size(12, Playlist.maxScrollButtonHeight);
            scrollButton.Visible = false;
            scrollBar.Controls.Add(scrollButton);
            backPlayListPanel.Controls.Add(scrollBar);
            backPlayListPanel.Controls.Add(Playlist.playList);
            Playlist.playList.RowStateChanged += playList_RowStateChanged;
            Playlist.playList.RowsAdded += playList_RowsAdded;
            Playlist.playList.MouseUp += playList_MouseUp;
            // A click in the playlist gives it the keyboard, as Tab does.
            Playlist.playList.MouseDown += (sender, e) => tabKeyOn(true);
            Controls.Add(backPlayListPanel);
            plInfo.AutoSize = true;
            plInfo.Location = new Point(0, backPlayListPanel.Bottom + 5);
            Controls.Add(plInfo);
            statusBarLabel.AutoSize = true;
            statusBarLabel.Location = new Point(prev_x, backPlayListPanel.Bottom + 25);
            Controls.Add(statusBarLabel);
            //
            // Dialogs and the tray icon.
            //
            ofd.Filter = Add.fileFormats;
            ofd.FilterIndex = Add.fileFormats.Split('|').Length / 2;
            ofd.Multiselect = true;
            ofd.InitialDirectory = Add.lastBrowsedFolderPath;
            fbd.SelectedPath = Add.lastBrowsedFolderPath;
            systemTray.Icon = SystemIcons.Application;
            systemTray.Text = "AwesomePlayer";
            //
            // MainWindow
            //
            AutoScaleMode = AutoScaleMode.None;
            BackColor = lightBlue;
            ClientSize = new Size(withPlaylistWinWidth, statusBarLabel.Bottom + 25);
            DoubleBuffered = true;
            Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 238);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            KeyPreview = true;
            MaximizeBox = false;
            Name = "MainWindow";
            ResizeRedraw = true;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "AwesomePlayer";
            Width = Program.settings[(int)DictKeys.WinShown] ? withPlaylistWinWidth : noPlaylistWinWidth;
            ResumeLayout(false);
            PerformLayout();
            //
            // The saved state: time mode and volume.
            //
            DisplayInfo.timeDesc = Program.settings[5];
            Volume.volumeValue = Volume.volumePosToValue(Volume.volumeButtonPos);
            Volume.updateVolumeButton(0, Volume.volumeButtonPos);
            Volume.updateVolumeValueLabel(Volume.calcNewVolumeValueLabelPosX(Volume.volumeValue), Volume.volumeValue);
            Volume.setVolume(Volume.volumeButtonPos);
            //
            // The other windows. SearchWindow takes TagEditWindow's key handlers.
            //
            TagEditWindow.TE = new TagEditWindow();
            SearchWindow.SW = new SearchWindow();
            // PlMenu blocks the main window's input while the search window is up.
            SearchWindow.SW.FormClosed += (sender, e) => UI_Blocked = false;
            AboutWindow.AW = new AboutWindow();
            //
            // Workers.
            //
            MainBgWorker.mainBgWorker.DoWork += MainBgWorker.mainBgWorker_DoWork;
            MainBgWorker.mainBgWorker.ProgressChanged += MainBgWorker.mainBgWorker_UpdateUI;
            Add.addBgWkr.DoWork += Add.addBgWkr_DoWork;
            Add.addBgWkr.ProgressChanged += Add.addBgWkr_UpdateUI;
            TrackBar.loopedWorker.DoWork += TrackBar.loopedWorker_DoWork;
            TrackBar.loopedWorker.ProgressChanged += TrackBar.loopedWorker_UpdateUI;
            TrackBar.onClickWorker.DoWork += TrackBar.onClickWorker_DoWork;
            TrackBar.onClickWorker.ProgressChanged += TrackBar.onClickWorker_UpdateUI;
            TrackBar.onClickWorker.RunWorkerCompleted += TrackBar.onClickWorker_Completed;
            DisplayInfo.timeWorker.DoWork += DisplayInfo.timeWorker_DoWork;
            DisplayInfo.timeWorker.ProgressChanged += DisplayInfo.timeWorker_UpdateUI;
            Volume.volumeBgWorker.DoWork += Volume.volumeBgWorker_DoWork;
            Volume.volumeBgWorker.ProgressChanged += Volume.volumeBgWorker_UpdateUI;
            PlScroll.plScrollBgWorker.DoWork += PlScroll.plScrollBgWorker_DoWork;
            PlScroll.plScrollBgWorker.ProgressChanged += PlScroll.plScrollBgWorker_UpdateUI;
            PlScroll.plScrollBgWorker.RunWorkerCompleted += PlScroll.plScrollBgWorker_Completed;
            RepeatShuffle.rsBgWorker.DoWork += RepeatShuffle.rsBgWorker_DoWork;
            //
            // Mouse and key handlers.
            //
            sliderButton.MouseDown += TrackBar.tbButton_MouseDown;
            sliderButton.MouseMove += TrackBar.tbButton_MouseMove;
            sliderButton.MouseUp += TrackBar.tbButton_MouseUp;
            slider.MouseDown += TrackBar.tbBar_MouseDown;
            slider.MouseMove += TrackBar.tbBar_MouseMove;
            slider.MouseUp += TrackBar.tbBar_MouseUp;
            timeDisplay.MouseDown += DisplayInfo.timeDisplay_MouseDown;
            timeDisplay.TextChanged += DisplayInfo.timeDisplay_TextChanged;
            volumeButton.MouseDown += Volume.volumeButton_MouseDown;
            volumeButton.MouseMove += Volume.volumeButton_MouseMove;
            volumeButton.MouseUp += Volume.volumeButton_MouseUp;
            // Mono hands a press on the disabled volumeLevelBar to volumeBar in volumeLevelBar's
            // coordinates; the press is taken where the pointer is on volumeBar.
            volumeBar.MouseDown += (sender, e) => Volume.volumeBar_MouseDown(sender, new MouseEventArgs(e.Button, e.Clicks, e.X, volumeBar.PointToClient(MousePosition).Y, e.Delta));
            volumeBar.MouseMove += Volume.volumeBar_MouseMove;
            volumeBar.MouseUp += Volume.volumeBar_MouseUp;
            scrollButton.MouseDown += PlScroll.scrollFront_MouseDown;
            scrollButton.MouseMove += PlScroll.scrollFront_MouseMove;
            scrollButton.MouseUp += PlScroll.scrollFront_MouseUp;
            scrollBar.MouseDown += PlScroll.scrollBack_MouseDown;
            scrollBar.MouseMove += PlScroll.scrollBack_MouseMove;
            scrollBar.MouseUp += PlScroll.scrollBack_MouseUp;
            MouseDown += Playlist.playlist_Leave;
            positionVolumePanel.MouseDown += Playlist.playlist_Leave;
            backPlayListPanel.MouseDown += Playlist.playlist_Leave;
            MouseWheel += MainWindow_MouseWheel;
            KeyDown += PlayerControlButton.PlayerControlButton_KeyDown;
            KeyUp += PlayerControlButton.PlayerControlButton_KeyUp;
            KeyDown += MainWindow_KeyDown;
            KeyUp += MainWindow_KeyUp;
            systemTray.Click += systemTray_Click;
            // Mono disables the window while a modal window is up, and gives the keyboard to no
            // control when it closes; it goes back to the one that had it.
            EnabledChanged += (sender, e) => { if (Enabled) BeginInvoke(new Action(() => (ActiveControl ?? this).Focus())); };
            Resize += MainWindow_Resize;
            FormClosing += MainWindow_FormClosing;
            // Mono raises Load again each time it recreates the window (as ShowInTaskbar does);
            // Shown comes once.
            Shown += (sender, e) => MainBgWorker.mainBgWorker.RunWorkerAsync("loadingPlaylist");
        }

        /// <summary>
        /// false blocks the input that the handlers check UI_Blocked for, shows the wait cursor
        /// and "Wait ..." in the status label; true undoes it.
        /// </summary>
        public static void enableUiElements(bool enable)
        {
            UI_Blocked = !enable;
            MW.UseWaitCursor = !enable;
            MW.statusBarLabel.Text = enable ? string.Empty : "Wait ...";
        }

        /// <summary>
        /// Program.tabKeyOn is true while the keyboard is given to the playlist, by Tab or a click
        /// in it.
        /// </summary>
        public void tabKeyOn(bool on)
        {
            Program.tabKeyOn = on;
            if (on) Playlist.focusOnPlayList();
        }

        /// <summary>
        /// Runs on mainBgWorker ("loadingPlaylist"): fills the playlist with the saved songs whose
        /// files are still there, through the same steps as an add.
        /// </summary>
        public void firstPlaylistLoading()
        {
            string[] files = Add.verifyFilesBySize(Program.plSongsPaths.Where(File.Exists).ToArray());
            if (files.Length == 0) return;
            string activeBgWkr = "main";
            bool withAutoPlay = false, letClearSelection = false;
            Playlist.playlistBusy = true;
            Add.upperBound = files.Length + Playlist.playList.Rows.Count;
            Add.upperBound = Add.verifyRowsCount();
            MainBgWorker.playlistHeight = Playlist.calcNewPlaylistHeight(Add.upperBound);
            MainBgWorker.mainBgWorker.ReportProgress(1, "playlist");
            Add.befAddRowsCount = Playlist.playList.Rows.Count;
            Add.updateSongsAndShuffleLists(ref files, ref Add.upperBound);
            Add.visiblePlScrollBarSettings(ref activeBgWkr, ref Add.upperBound);
            Invoke(new Action(() => Add.addRowsToPlaylist(ref withAutoPlay, ref letClearSelection)));
            MainBgWorker.plInfoText = Playlist.getPlInfoText(Playlist.SONGS.Count);
            MainBgWorker.mainBgWorker.ReportProgress(6, "playlist");
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Tab)
            {
                tabKeyOn(true);
                return true;
            }
            // Mono's DataGridView takes Enter for itself before its KeyDown, so the playlist's
            // handler is handed it here.
            if (keyData == Keys.Return)
            {
                Playlist.playList_KeyDown(Playlist.playList, new KeyEventArgs(keyData));
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void MainWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.F5) Program.windowVariablesToConsole();
            else if (e.KeyData == Keys.F6) Program.programVariablesToConsole();
            else if (e.KeyData == Keys.F7) Program.playListVariablesToConsole();
            else if (e.KeyData == Keys.F8) Program.listsToConsole();
            else if (UI_Blocked) return;
            else if (e.KeyData == Keys.Left || e.KeyData == Keys.Right)
            {
                // Left and Right step the play position while held.
                e.SuppressKeyPress = true;
                if (Player.track != null && !TrackBar.grabbed && !TrackBar.onClickWorker.IsBusy)
                {
                    lrArrowPressed = true;
                    TrackBar.onClickWorker.RunWorkerAsync(new object[] { "shuttling", e });
                }
            }
            else if ((e.KeyData == Keys.Up || e.KeyData == Keys.Down) && volumePanel.ClientRectangle.Contains(volumePanel.PointToClient(Cursor.Position)))
            {
                // Up and Down step the volume while the pointer is over the volume bar.
                e.SuppressKeyPress = true;
                if (!Volume.volumeBgWorker.IsBusy) Volume.volumeBgWorker.RunWorkerAsync(new object[] { "movingWithKeysOrScroll", e });
            }
        }

        /// <summary>
        /// Mono's DataGridView hands a row's whole state as StateChanged, so the playlist's own
        /// handler never sees a change of selection alone; this hands it each one.
        /// </summary>
        private static void playList_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
            if (e.StateChanged != DataGridViewElementStates.Selected && e.Row.Selected != Playlist.mySelectedRows.Contains(e.Row.Index))
                Playlist.playList_RowStateChanged(sender, new DataGridViewRowStateChangedEventArgs(e.Row, DataGridViewElementStates.Selected));
        }

        /// <summary>
        /// Mono's DataGridView gives every added row the row template's one style; each row gets
        /// a copy of its own, so that the colour of the playing row stays on that row.
        /// </summary>
        private static void playList_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            for (int i = e.RowIndex; i < e.RowIndex + e.RowCount; i++)
                Playlist.playList.Rows[i].DefaultCellStyle = new DataGridViewCellStyle(Playlist.playList.Rows[i].DefaultCellStyle);
        }

        /// <summary>
        /// Mono's DataGridView shows no column's menu on a right click, so the menu that the
        /// playlist made on the press is shown here.
        /// </summary>
        private static void playList_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right && PlMenu.plMenu != null && !PlMenu.plMenu.Visible) PlMenu.plMenu.Show(Cursor.Position);
        }

        private void MainWindow_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Left || e.KeyData == Keys.Right) lrArrowPressed = false;
        }

        /// <summary>
        /// Mono hands the wheel to the focused control: over the volume bar it steps the volume,
        /// elsewhere it goes to the playlist's handler unless the playlist has it already.
        /// </summary>
        private void MainWindow_MouseWheel(object sender, MouseEventArgs e)
        {
            if (volumePanel.ClientRectangle.Contains(volumePanel.PointToClient(Cursor.Position)))
            {
                if (!UI_Blocked && !Volume.volumeBgWorker.IsBusy)
                    Volume.volumeBgWorker.RunWorkerAsync(new object[] { "movingWithKeysOrScroll", new KeyEventArgs(e.Delta > 0 ? Keys.Up : Keys.Down) });
            }
            else if (ActiveControl != Playlist.playList) Playlist.playList_MouseWheel(Playlist.playList, e);
        }

        /// <summary>
        /// On minimizing, a playing song is paused when Pause on minimize is checked, and the
        /// window goes to the tray when Minimize to system tray is.
        /// </summary>
        private void MainWindow_Resize(object sender, EventArgs e)
        {
            if (WindowState != FormWindowState.Minimized) return;
            if (Program.settings[2] && Player.track != null && !Player.track.Paused && !MainBgWorker.mainBgWorker.IsBusy)
                MainBgWorker.mainBgWorker.RunWorkerAsync("pause");
            if (Program.settings[4])
            {
                ShowInTaskbar = false;
                systemTray.Visible = true;
            }
        }

        private void systemTray_Click(object sender, EventArgs e)
        {
            systemTray.Visible = false;
            ShowInTaskbar = true;
            WindowState = FormWindowState.Normal;
            Activate();
        }

        /// <summary>
        /// With a song loaded, closing waits for mainBgWorker's stop, whose stopScenario saves
        /// and exits. Otherwise both files are saved here and the window closes.
        /// </summary>
        private void MainWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (Player.track != null)
            {
                e.Cancel = true;
                Program.playbackOnClosing = Player.track.Paused ? "paused" : "playing";
                if (!MainBgWorker.mainBgWorker.IsBusy) MainBgWorker.mainBgWorker.RunWorkerAsync(Stop.stop.Tag.ToString());
                return;
            }
            Program.writePlaylistToFile();
            Program.writeSettingsToFile();
        }
    }
}
