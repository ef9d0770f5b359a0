/*
 * Builds the main window's menu bar in code and wires its items to static handlers. Those handlers
 * close the window, save option toggles, show or hide the playlist, sort it and open the info
 * windows. Each item lives in a static field, so the static methods can reach the items without an
 * instance; the constructor must therefore run before any of them. Option changes go into
 * Program.settings and are written to file immediately. Showing or hiding the playlist is handed
 * to Playlist.playlistBgWkr from the UI thread. Mouse presses on the bar are ignored while
 * MainWindow.UI_Blocked is set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using static evdelix.MainWindow;

namespace evdelix
{
    /// <summary>
    /// A menu item that shows a hand cursor on hover, except while the UI is blocked.
    /// </summary>
    class TopMenuItem : ToolStripMenuItem
    {
        protected override void OnMouseMove(MouseEventArgs mea)
        {
            if (!MainWindow.UI_Blocked)
            {
                Cursor.Current = Cursors.Hand;
            }
            // The base handler still runs, so the normal hover highlighting keeps working.
            base.OnMouseMove(mea);
        }

    }


    class TopMenu : MenuStrip
    {
        /// <summary>
        /// This field is not assigned in this class. It must hold the bar before
        /// showSortDropDownMenu is called, or that method throws on null.
        /// </summary>
        public static TopMenu topMenu;
        /// <summary>
        /// Static, so the static handlers can read Checked and set Visible. Each new TopMenu
        /// replaces every one of these fields.
        /// </summary>
        public static TopMenuItem fileToolStripMenuItem;
        public static TopMenuItem exitToolStripMenuItem;
        public static TopMenuItem optionsToolStripMenuItem;
        public static TopMenuItem pauseOnMinimize;
        public static TopMenuItem minimizeToSystemTrayToolStripMenuItem;
        public static TopMenuItem togglePlaylistToolStripMenuItem;
        public static TopMenuItem sortToolStripMenuItem;
        public static TopMenuItem bySongToolStripMenuItem;
        public static TopMenuItem byLengthToolStripMenuItem;
        public static TopMenuItem infoToolStripMenuItem;
        public static TopMenuItem shortcutKeysToolStripMenuItem;
        public static TopMenuItem aboutToolStripMenuItem;

        /// <summary>
        /// Every item is created first, because the AddRange calls on the bar and on the drop-downs
        /// below need the instances.
        /// </summary>
        public TopMenu()
        {
            fileToolStripMenuItem = new TopMenuItem();
            exitToolStripMenuItem = new TopMenuItem();
            optionsToolStripMenuItem = new TopMenuItem();
            pauseOnMinimize = new TopMenuItem();
            minimizeToSystemTrayToolStripMenuItem = new TopMenuItem();
            togglePlaylistToolStripMenuItem = new TopMenuItem();
            sortToolStripMenuItem = new TopMenuItem();
            bySongToolStripMenuItem = new TopMenuItem();
            byLengthToolStripMenuItem = new TopMenuItem();
            infoToolStripMenuItem = new TopMenuItem();
            shortcutKeysToolStripMenuItem = new TopMenuItem();
            aboutToolStripMenuItem = new TopMenuItem();

            this.AllowMerge = false;
            // With AutoSize off and Dock set to None, the bar keeps the size set below until
            // showSortDropDownMenu changes its width by hand.
            this.AutoSize = false;
            this.BackColor = lightBlue;
            this.BackgroundImageLayout = ImageLayout.None;
            this.Cursor = Cursors.Hand;
            this.Dock = DockStyle.None;
            this.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point,
        ((byte)(238)));
            this.GripMargin = new Padding(0);
            // The top-level order is App, Options, Sort, Info. Sort is hidden further down.
            this.Items.AddRange(new ToolStripItem[] {
            fileToolStripMenuItem,
            optionsToolStripMenuItem,
            sortToolStripMenuItem,
            infoToolStripMenuItem
            });
            this.Location = new Point(0, 0);
            this.Name = "topMenu";
            this.Padding = new Padding(0);
            this.RenderMode = ToolStripRenderMode.Professional;
            // 185 is the sum of the four top-level item widths: 41 + 61 + 42 + 41.
            this.Size = new Size(185, 25);
            this.TabIndex = 0;


            // User painting with optimized double buffering draws the bar in one buffered pass.
            // ResizeRedraw repaints the whole bar whenever its size changes.
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);

            //
            // fileToolStripMenuItem
            //
            fileToolStripMenuItem.BackColor = Color.Transparent;
            fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            exitToolStripMenuItem
            });
            fileToolStripMenuItem.ForeColor = Color.Black;
            fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            fileToolStripMenuItem.Size = new Size(41, 25);
            fileToolStripMenuItem.Text = "App";
            //
            // exitToolStripMenuItem
            //
            exitToolStripMenuItem.BackColor = Color.Transparent;
            exitToolStripMenuItem.DisplayStyle = ToolStripItemDisplayStyle.Text;
            exitToolStripMenuItem.ForeColor = Color.Black;
            exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            exitToolStripMenuItem.RightToLeft = RightToLeft.No;
            exitToolStripMenuItem.Size = new Size(94, 22);
            exitToolStripMenuItem.Text = "Exit";
            exitToolStripMenuItem.TextDirection = ToolStripTextDirection.Horizontal;
            exitToolStripMenuItem.TextImageRelation = TextImageRelation.TextBeforeImage;
            //
            // optionsToolStripMenuItem
            //
            optionsToolStripMenuItem.BackColor = Color.Transparent;
            optionsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            pauseOnMinimize,
            minimizeToSystemTrayToolStripMenuItem,
            togglePlaylistToolStripMenuItem
            });
            optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            optionsToolStripMenuItem.Size = new Size(61, 25);
            optionsToolStripMenuItem.Text = "Options";
            //
            // pauseOnMinimize
            //
            pauseOnMinimize.BackColor = Color.Transparent;
            // CheckOnClick makes the item flip its own Checked state, which raises CheckedChanged
            // and saves setting 2.
            pauseOnMinimize.CheckOnClick = true;
            pauseOnMinimize.ForeColor = Color.Black;
            pauseOnMinimize.Name = "pauseOnMinimize";
            pauseOnMinimize.Size = new Size(201, 22);
            pauseOnMinimize.Text = "Pause on minimize";
            //
            // minimizeToSystemTrayToolStripMenuItem
            //
            minimizeToSystemTrayToolStripMenuItem.CheckOnClick = true;
            minimizeToSystemTrayToolStripMenuItem.Name = "minimizeToSystemTrayToolStripMenuItem";
            minimizeToSystemTrayToolStripMenuItem.Size = new Size(201, 22);
            minimizeToSystemTrayToolStripMenuItem.Text = "Minimize to system tray";
            //
            // togglePlaylistToolStripMenuItem
            //
            togglePlaylistToolStripMenuItem.Name = "togglePlaylistToolStripMenuItem";
            togglePlaylistToolStripMenuItem.Size = new Size(201, 22);
            // This text is only a starting value; it is replaced from the WinShown setting after
            // the designer block.
            togglePlaylistToolStripMenuItem.Text = "Hide playlist";
            //
            // sortToolStripMenuItem
            //
            sortToolStripMenuItem.BackColor = Color.Transparent;
            sortToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            bySongToolStripMenuItem,
            byLengthToolStripMenuItem
            });
            // Starts hidden, although its 42 pixels are still counted in the bar's 185.
            // showSortDropDownMenu resizes the bar when it changes visibility.
            sortToolStripMenuItem.Visible = false;
            sortToolStripMenuItem.Name = "sortToolStripMenuItem";
            sortToolStripMenuItem.Size = new Size(42, 25);
            sortToolStripMenuItem.Text = "Sort";
            //
            // bySongToolStripMenuItem
            //
            bySongToolStripMenuItem.BackColor = Color.Transparent;
            bySongToolStripMenuItem.ForeColor = Color.Black;
            bySongToolStripMenuItem.Name = "bySongToolStripMenuItem";
            bySongToolStripMenuItem.Size = new Size(126, 22);
            bySongToolStripMenuItem.Text = "By song";
            //
            // byLengthToolStripMenuItem
            //
            byLengthToolStripMenuItem.BackColor = Color.Transparent;
            byLengthToolStripMenuItem.ForeColor = Color.Black;
            byLengthToolStripMenuItem.Name = "byLengthToolStripMenuItem";
            byLengthToolStripMenuItem.Size = new Size(126, 22);
            byLengthToolStripMenuItem.Text = "By length";
            //
            // infoToolStripMenuItem
            //
            infoToolStripMenuItem.BackColor = Color.Transparent;
            infoToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            shortcutKeysToolStripMenuItem,
            aboutToolStripMenuItem
            });
            infoToolStripMenuItem.Name = "infoToolStripMenuItem";
            infoToolStripMenuItem.Size = new Size(41, 25);
            infoToolStripMenuItem.Text = "Info";
            //
            // shortcutKeysToolStripMenuItem
            //
            shortcutKeysToolStripMenuItem.BackColor = Color.Transparent;
            shortcutKeysToolStripMenuItem.ForeColor = Color.Black;
            shortcutKeysToolStripMenuItem.Name = "shortcutKeysToolStripMenuItem";
            shortcutKeysToolStripMenuItem.Size = new Size(150, 22);
            shortcutKeysToolStripMenuItem.Text = "Shortcut keys";
            //
            // aboutToolStripMenuItem
            //
            aboutToolStripMenuItem.BackColor = Color.Transparent;
            aboutToolStripMenuItem.ForeColor = Color.Black;
            aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            aboutToolStripMenuItem.Size = new Size(150, 22);
            aboutToolStripMenuItem.Text = "About";



            // WinShown is true when the playlist is shown, so the label offers the
            // opposite action. Settings must be loaded before this constructor runs.
            if (Program.settings[(int)DictKeys.WinShown]) togglePlaylistToolStripMenuItem.Text = "Hide playlist";
            else togglePlaylistToolStripMenuItem.Text = "Show playlist";




            //
            // Events.
            //
            exitToolStripMenuItem.Click += new System.EventHandler(exitToolStripMenuItem_Click);
            // Both option items react to CheckedChanged rather than Click, so setting Checked from
            // code also writes the settings file.
            pauseOnMinimize.CheckedChanged += new System.EventHandler(pauseOnMinimize_CheckedChanged);
            minimizeToSystemTrayToolStripMenuItem.CheckedChanged += new System.EventHandler(minimizeToSystemTrayToolStripMenuItem_CheckedChanged);
            // The playlist item uses Click because it has no check state; its text shows which
            // action it will take.
            togglePlaylistToolStripMenuItem.Click += new System.EventHandler(togglePlaylist);
            bySongToolStripMenuItem.Click += new System.EventHandler(bySongToolStripMenuItem_Click);
            byLengthToolStripMenuItem.Click += new System.EventHandler(byLengthToolStripMenuItem_Click);
            shortcutKeysToolStripMenuItem.Click += new System.EventHandler(shortcutKeysToolStripMenuItem_Click);
            aboutToolStripMenuItem.Click += new System.EventHandler(aboutToolStripMenuItem_Click);



        }

        /// <summary>
        /// Sets playlist_animating and disables the UI before asking the worker to animate. If the
        /// worker is already busy, no job starts, and neither step is undone here.
        /// </summary>
        public static void togglePlaylist_Scenario()
        {

            MainWindow.playlist_animating = true;

            MainWindow.enableUiElements(false);

            // WinShown true means the playlist is visible, so the worker is asked to hide
            // it.
            if (Program.settings[(int)DictKeys.WinShown])
            {
                if (!Playlist.playlistBgWkr.IsBusy)
                {
                    // RunWorkerAsync is called through Invoke so the worker starts on the UI
                    // thread and raises its completion events there. The argument is a one-element
                    // array holding the action name.
                    MW.Invoke((Action)(() =>
                    {
                        Playlist.playlistBgWkr.RunWorkerAsync(new object[] { "hidingPlaylist" });
                    }));
                }
            }

            else if (!Playlist.playlistBgWkr.IsBusy)
            {
                MW.Invoke((Action)(() =>
                {
                    Playlist.playlistBgWkr.RunWorkerAsync(new object[] { "showingPlaylist" });
                }));
            }
        }

        /// <summary>
        /// true shows Sort and restores the full 185 width. false hides it and narrows the bar by
        /// the item's width, for example 185 - 42 = 143, so no empty strip is left after Info.
        /// </summary>
        public static void showSortDropDownMenu(bool option)
        {
            sortToolStripMenuItem.Visible = option;

            if (option)
                topMenu.Width = 185;
            else if (!option)
                topMenu.Width = 185 - sortToolStripMenuItem.Width;
        }

        /// <summary>
        /// While the UI is blocked the press never reaches the base class, so no menu opens.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs mea)
        {
            if (!MainWindow.UI_Blocked)
            {
                base.OnMouseDown(mea);
            }
        }

        /// <summary>
        /// Form.Close still raises the window's FormClosing and FormClosed events.
        /// </summary>
        public static void exitToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            MW.Close();
        }

        public static void pauseOnMinimize_CheckedChanged(object sender, System.EventArgs e)
        {
            // Setting 2 takes the item's new state, and the settings are written to file on every
            // change.
            Program.settings[2] = pauseOnMinimize.Checked;
            Program.writeSettingsToFile();
        }

        public static void minimizeToSystemTrayToolStripMenuItem_CheckedChanged(object sender, System.EventArgs e)
        {
            // Setting 4 takes the item's new state and is saved the same way as setting 2.
            Program.settings[4] = minimizeToSystemTrayToolStripMenuItem.Checked;
            Program.writeSettingsToFile();
        }

        public static void togglePlaylist(object sender, System.EventArgs e)
        {
            togglePlaylist_Scenario();
        }

        public static void bySongToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Leaves the playlist, sorts by column 3, which is the title cell Song.updateTag
            // writes, then calls fixNoColumn(-1). The calls run in that order.
            Playlist.leavePlayList(true);
            Playlist.sortPlaylist(Playlist.playList.Columns[3]);
            Playlist.fixNoColumn(-1);
        }

        public static void byLengthToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Same sequence as the song sort, but ordered by column 4.
            Playlist.leavePlayList(true);
            Playlist.sortPlaylist(Playlist.playList.Columns[4]);
            Playlist.fixNoColumn(-1);
        }


        public static void shortcutKeysToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            ShortcutKeysWindow.showWindow();
        }

        public static void aboutToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            AboutWindow.showWindow();
        }
    }
}
