/*
 * Defines the player's play-pause, stop, previous, next, shuffle and repeat buttons: each is a
 * self-painted, non-focusable Button whose static mouse handlers act through one static instance
 * per button. All of them share a press–release cycle on PlayerControlButton.plCtrlBtnState. A
 * left MouseDown, when the state is empty, sets it to "mousePressed" and calls the press method.
 * The matching left MouseUp clears it and runs the release method, and any other input falls back
 * to the shared Leave handler. Transport releases post a command string to
 * MainBgWorker.mainBgWorker through MainWindow.MW.BeginInvoke, while shuffle and repeat flip
 * Program.settings[0] and [1], save them and, for shuffle, rebuild or clear shuffleList on
 * rsBgWorker. Each MouseEnter, MouseDown and MouseUp handler here returns at once while
 * MainWindow.UI_Blocked is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using IrrKlang;
using System.Drawing;
using System.Drawing.Imaging;

namespace evdelix
{
    /* Play-Pause Button */
    class PlayPause : Button
    {
        /// <summary>
        /// The static handlers read this instance's Tag rather than the sender, so it must be
        /// assigned before any of its mouse events fire.
        /// </summary>
        public static PlayPause play_pause = null;

        /* Constructor */
        public PlayPause(string name, string tag, Image image)
        {
            PlayerControlButton.createButton(this, name, tag, image);

            // changing control styles
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            // With the paint styles set above, drawing goes through the shared Paint handler into
            // a back buffer, and turning off Selectable keeps the button from taking focus when
            // clicked.
            this.SetStyle(ControlStyles.Selectable, false);
            this.UpdateStyles();

            /* Events */
            this.Paint += new PaintEventHandler(PlayerControlButton.PlayerControlButton_Paint);
            // Paint and Leave come from PlayerControlButton and are shared by every button in this
            // file; only the three mouse handlers are specific to each class.
            this.Leave += new EventHandler(PlayerControlButton.PlayerControlButton_Leave);

            this.MouseEnter += new EventHandler(play_pause_MouseEnter);
            this.MouseDown += new MouseEventHandler(play_pause_MouseDown);           
            this.MouseUp += new MouseEventHandler(play_pause_MouseUp);
        }

        /* Methods */
        /* Press */
        public static void playPausePress()
        {
            // Press calls pass -1 as the last argument; hover and release calls in this file pass
            // 0, and shuffle and repeat pass their flag as 0 or 1.
            PlayerControlButton.updatePlayerCtrlButton("button", "play", -1);
        }

        /* Release */
        public static void playPauseRelease()
        {
            // BeginInvoke queues the start on the UI thread and returns at once; the command is
            // the current Tag. Unlike stop, prev and next, the IsBusy test is not here but in
            // play_pause_MouseUp, which calls this only while the worker is idle.
            MainWindow.MW.BeginInvoke(new Action(() => {
                MainBgWorker.mainBgWorker.RunWorkerAsync(play_pause.Tag.ToString());
            }));
        }        

        /* Events */
        /// <summary>
        /// MouseEnter
        /// </summary>   
        public static void play_pause_MouseEnter(object sender, EventArgs e)
        {
            if (MainWindow.UI_Blocked) return;

            // Hover updates the label for the mode held in the Tag; a Tag other than "play" or
            // "pause" leaves it untouched.
            if (play_pause.Tag.ToString() == "play")
            {
                PlayerControlButton.updatePlayerCtrlButton("label", "play", 0);
                return;
            }
            else if (play_pause.Tag.ToString() == "pause")
            {
                PlayerControlButton.updatePlayerCtrlButton("label", "pause", 0);
                return;
            }
        }

        /// <summary>
        /// MouseDown
        /// </summary>   
        public static void play_pause_MouseDown(object sender, MouseEventArgs e)
        {
            if (MainWindow.UI_Blocked) return;
            // plCtrlBtnState is shared by all buttons here, so while it holds "mousePressed" a
            // MouseDown on any of them is ignored.
            if (PlayerControlButton.plCtrlBtnState == String.Empty)
            {
                if (e.Button == MouseButtons.Left)
                {
                    PlayerControlButton.plCtrlBtnState = "mousePressed";
                    PlayPause.playPausePress();
                    return;
                }
                else
                {
                    // A non-left button keeps the state empty and resets the button through the
                    // Leave handler, passing null event args.
                    PlayerControlButton.plCtrlBtnState = String.Empty;
                    PlayerControlButton.PlayerControlButton_Leave(sender, null);
                }
            }
        }

        /// <summary>
        /// MouseUp
        /// </summary>   
        public static void play_pause_MouseUp(object sender, MouseEventArgs e)
        {
            if (MainWindow.UI_Blocked) return;

            // The release runs only for a left-button up following this press while mainBgWorker
            // is idle, as RunWorkerAsync throws InvalidOperationException on a busy worker; in the
            // other branch the state is not cleared here.
            if (e.Button == MouseButtons.Left &&
                PlayerControlButton.plCtrlBtnState == "mousePressed"
                && MainBgWorker.mainBgWorker.IsBusy == false
                )
            {
                PlayerControlButton.plCtrlBtnState = String.Empty;

                PlayPause.playPauseRelease();
                return;
            }
            else
            {
                PlayerControlButton.PlayerControlButton_Leave(sender, null);
            }
        } 
    }

    /* Stop Button */
    class Stop : Button
    {
        public static Stop stop = null;

        /* Constructor */
        public Stop(string name, string tag, Image image)
        {
            PlayerControlButton.createButton(this, name, tag, image);

            // changing control styles
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.Selectable, false);
            this.UpdateStyles();

            /* Events */
            this.Paint += new PaintEventHandler(PlayerControlButton.PlayerControlButton_Paint);
            this.Leave += new EventHandler(PlayerControlButton.PlayerControlButton_Leave);

            this.MouseEnter += new EventHandler(stop_MouseEnter);
            this.MouseDown += new MouseEventHandler(stop_MouseDown);
            this.MouseUp += new MouseEventHandler(stop_MouseUp);
        }

        /* Methods */
        /* Press */
        public static void stopPress()
        {
            PlayerControlButton.updatePlayerCtrlButton("button", "stop", -1);
        }

        /* Release */
        public static void stopRelease()
        {
            // The update with 0 comes first, so the button is reset even when no command is sent.
            PlayerControlButton.updatePlayerCtrlButton("button", "stop", 0);

            // When the worker is busy the command is dropped with no retry; the check avoids the
            // exception RunWorkerAsync throws on a running worker.
            if (MainBgWorker.mainBgWorker.IsBusy == false)
            {
                MainWindow.MW.BeginInvoke(new Action(() => {
                    MainBgWorker.mainBgWorker.RunWorkerAsync(stop.Tag.ToString());
                }));
            }
        }

        /* Events */
        /// <summary>
        /// MouseEnter
        /// </summary>   
        public static void stop_MouseEnter(object sender, EventArgs e)
        {
            if (MainWindow.UI_Blocked) return;

            PlayerControlButton.updatePlayerCtrlButton("label", "stop", 0);
        }

        /// <summary>
        /// MouseDown
        /// </summary>   
        public static void stop_MouseDown(object sender, MouseEventArgs e)
        {
            if (MainWindow.UI_Blocked) return;

            if (PlayerControlButton.plCtrlBtnState == String.Empty)
            {
                if (e.Button == MouseButtons.Left)
                {
                    PlayerControlButton.plCtrlBtnState = "mousePressed";
                    Stop.stopPress();
                    return;
                }
                else
                {
                    PlayerControlButton.plCtrlBtnState = String.Empty;
                    PlayerControlButton.PlayerControlButton_Leave(sender, null);
                }
            }
        }

        /// <summary>
        /// MouseUp
        /// </summary>   
        public static void stop_MouseUp(object sender, MouseEventArgs e)
        {
            if (MainWindow.UI_Blocked) return;

            // No IsBusy test here, unlike play-pause; stopRelease does it after its button update.
            if (e.Button == MouseButtons.Left && PlayerControlButton.plCtrlBtnState == "mousePressed"
                )
            {
                PlayerControlButton.plCtrlBtnState = String.Empty;

                stopRelease();
                return;
            }
            else
            {
                PlayerControlButton.PlayerControlButton_Leave(sender, null);
            }
        } 
    }

    /* Prev-Next Buttons */
    class PrevNext : Button
    { 
        /* Constructor */
        public PrevNext(string name, string tag, Image image)
        {
            PlayerControlButton.createButton(this, name, tag, image);

            // changing control styles
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.Selectable, false);
            this.UpdateStyles();

            /* Events */
            this.Paint += new PaintEventHandler(PlayerControlButton.PlayerControlButton_Paint);
            this.Leave += new EventHandler(PlayerControlButton.PlayerControlButton_Leave);

            // The name picks the handler set; any name other than "prev" or "next" gets only the
            // shared Paint and Leave handlers.
            if (name == "prev")
            {
                this.MouseEnter += new EventHandler(prev_MouseEnter);
                this.MouseDown += new MouseEventHandler(prev_MouseDown);
                this.MouseUp += new MouseEventHandler(prev_MouseUp);
                return;
            }
            else if (name == "next")
            {
                this.MouseEnter += new EventHandler(next_MouseEnter);
                this.MouseDown += new MouseEventHandler(next_MouseDown);
                this.MouseUp += new MouseEventHandler(next_MouseUp);
                return;
            }
        }

        public static PrevNext prev = null;
        public static PrevNext next = null;

        /* Methods */
        /* Press */
        public static void prevPress()
        {
            PlayerControlButton.updatePlayerCtrlButton("button", "prev", -1);
        }

        /* Release */
        public static void prevRelease()
        {
            PlayerControlButton.updatePlayerCtrlButton("button", "prev", 0);

            if (MainBgWorker.mainBgWorker.IsBusy == false)
            {
                // With rows in the playlist the worker gets "prev"; with none it gets "play", the
                // command the play-pause button sends.
                if (Playlist.playList.Rows.Count > 0)
                {
                    MainWindow.MW.BeginInvoke(new Action(() => {
                        MainBgWorker.mainBgWorker.RunWorkerAsync("prev");
                    }));
                }
                else // if the Playlist is empty
                {
                    MainWindow.MW.BeginInvoke(new Action(() => {
                        MainBgWorker.mainBgWorker.RunWorkerAsync("play");
                    }));
                }
            }
        }

        public static void nextPress()
        {
            PlayerControlButton.updatePlayerCtrlButton("button", "next", -1);
        }

        /// <summary>
        /// Same as prevRelease with "next" as the command; an empty playlist likewise sends "play".
        /// </summary>
        public static void nextRelease()
        {
            PlayerControlButton.updatePlayerCtrlButton("button", "next", 0);

            if (MainBgWorker.mainBgWorker.IsBusy == false)
            {
                if (Playlist.playList.Rows.Count > 0)
                {
                    MainWindow.MW.BeginInvoke(new Action(() => {
                        MainBgWorker.mainBgWorker.RunWorkerAsync("next");
                    }));
                }
                else // if the Playlist is empty
                {
                    MainWindow.MW.BeginInvoke(new Action(() => {
                        MainBgWorker.mainBgWorker.RunWorkerAsync("play");
                    }));
                }
            }
        }

        /* Events */
        /// <summary>
        /// Prev MouseEnter
        /// </summary>   
        public static void prev_MouseEnter(object sender, EventArgs e)
        {
            if (MainWindow.UI_Blocked) return;

            PlayerControlButton.updatePlayerCtrlButton("label", "prev", 0);
        }

        /// <summary>
        /// Prev MouseDown
        /// </summary>   
        public static void prev_MouseDown(object sender, MouseEventArgs e)
        {
            if (MainWindow.UI_Blocked) return;
            
            if (PlayerControlButton.plCtrlBtnState == String.Empty)
            {
                if (e.Button == MouseButtons.Left)
                {
                    PlayerControlButton.plCtrlBtnState = "mousePressed";
                    PrevNext.prevPress();
                    return;
                }
                else
                {
                    PlayerControlButton.plCtrlBtnState = String.Empty;
                    PlayerControlButton.PlayerControlButton_Leave(sender, null);
                }
            }
        }

        /// <summary>
        /// Prev MouseUp
        /// </summary>   
        public static void prev_MouseUp(object sender, MouseEventArgs e)
        {
            if (MainWindow.UI_Blocked) return;

            if (e.Button == MouseButtons.Left && PlayerControlButton.plCtrlBtnState == "mousePressed")
            {
                PlayerControlButton.plCtrlBtnState = String.Empty;

                prevRelease();
                return;
            }
            else
            {
                PlayerControlButton.PlayerControlButton_Leave(sender, null);
            }
        }

        /// <summary>
        /// Next MouseEnter
        /// </summary>   
        public static void next_MouseEnter(object sender, EventArgs e)
        {
            if (MainWindow.UI_Blocked) return;

            PlayerControlButton.updatePlayerCtrlButton("label", "next", 0);
        }

        /// <summary>
        /// Next MouseDown
        /// </summary>   
        public static void next_MouseDown(object sender, MouseEventArgs e)
        {
            if (MainWindow.UI_Blocked) return;

            // Same press gate as the other buttons, on the shared state.
            if (PlayerControlButton.plCtrlBtnState == String.Empty)
            {
                if (e.Button == MouseButtons.Left)
                {
                    PlayerControlButton.plCtrlBtnState = "mousePressed";
                    PrevNext.nextPress();
                    return;
                }
                else
                {
                    PlayerControlButton.plCtrlBtnState = String.Empty;
                    PlayerControlButton.PlayerControlButton_Leave(sender, null);
                }
            }
        }

        /// <summary>
        /// Next MouseUp
        /// </summary>   
        public static void next_MouseUp(object sender, MouseEventArgs e)
        {
            if (MainWindow.UI_Blocked) return;

            if (e.Button == MouseButtons.Left && PlayerControlButton.plCtrlBtnState == "mousePressed")
            {
                PlayerControlButton.plCtrlBtnState = String.Empty;

                nextRelease();
                return;
            }
            else
            {
                PlayerControlButton.PlayerControlButton_Leave(sender, null);
            }
        } 
    }

    /* Repeat-Shuffle Buttons */
    class RepeatShuffle : Button
    {           
        public static RepeatShuffle shuffle = null;
        public static RepeatShuffle repeat = null;

        /// <summary>
        /// Play order while shuffle is on: each entry is an index into Playlist.SONGS, every index
        /// appears once after createShuffleList, and the list is emptied when shuffle is turned
        /// off.
        /// </summary>
        public static List<int> shuffleList = new List<int>();

        /// <summary>
        /// Receives the object[] commands that rsBgWorker_DoWork interprets; the shuffle handlers
        /// refuse presses while it is busy, so RunWorkerAsync is not called during a running job.
        /// </summary>
        public static BackgroundWorker rsBgWorker = new BackgroundWorker
        {
            WorkerReportsProgress = true
        };

        public static object[] args = null;

        /* Constructor */
        public RepeatShuffle(string name, string tag, Image image)
        {
            PlayerControlButton.createButton(this, name, tag, image);

            // changing control styles
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.Selectable, false);
            this.UpdateStyles();

            /* Events */
            this.Paint += new PaintEventHandler(PlayerControlButton.PlayerControlButton_Paint);
            this.Leave += new EventHandler(PlayerControlButton.PlayerControlButton_Leave);

            // As with prev and next, the name decides which handlers are attached.
            if (name == "shuffle")
            {
                this.MouseEnter += new EventHandler(shuffle_MouseEnter);
                this.MouseDown += new MouseEventHandler(shuffle_MouseDown);
                this.MouseUp += new MouseEventHandler(shuffle_MouseUp);
                return;
            }
            else if (name == "repeat")
            {
                this.MouseEnter += new EventHandler(repeat_MouseEnter);
                this.MouseDown += new MouseEventHandler(repeat_MouseDown);
                this.MouseUp += new MouseEventHandler(repeat_MouseUp);
                return;
            }
        }

        /* Methods */

        public static void createShuffleList(
            int newFirstElementValue = -1, int notFirstElementValue = -1, int notLastElementValue = -1,
            bool enableUiWhenFinished = false)
        {
            // Rebuilds shuffleList as a new permutation, then either forces one value to the front
            // or moves a value out of the first or last slot. UI elements are disabled first
            // unless already blocked, and re-enabled only when enableUiWhenFinished is true;
            // otherwise they stay disabled after return. Invoke runs these UI calls on the UI
            // thread and waits, so the list is rebuilt only after the UI is disabled.
            if (MainWindow.UI_Blocked == false)
            {
                MainWindow.MW.Invoke(new Action(() =>
                {
                    MainWindow.enableUiElements(false);
                }));
            }

            // Refilled in identity order 0 to SONGS.Count()-1; with at most one row in playList it
            // stays in that order, e.g. [0] for one song.
            shuffleList.Clear();

            for (int i = 0; i < Playlist.SONGS.Count(); i++)
            {
                shuffleList.Add(i);
            }

            if (Playlist.playList.Rows.Count > 1)
            {
                // Ordering by a fresh Guid per element gives a random permutation.
                shuffleList = shuffleList.OrderBy(a => Guid.NewGuid()).ToList();  // randomize the playlist

                if (newFirstElementValue > -1)  // playing of a song from the playlist was triggered
                {
                    // Swaps the wanted value into slot 0: for [2,0,3,1] and newFirstElementValue
                    // 3, firstElementIndex is 2 and firstElementValue is 2, giving [3,0,2,1]. The
                    // value must be a valid position, since IndexOf otherwise yields -1 and the
                    // indexer throws ArgumentOutOfRangeException.
                    int firstElementIndex = shuffleList.IndexOf(newFirstElementValue);
                    int firstElementValue = shuffleList.First();

                    shuffleList[0] = newFirstElementValue;
                    shuffleList[firstElementIndex] = firstElementValue;
                }
                else // next or prev button was pressed
                {
                    // Moves notElement out of the first or last slot by swapping it with a random
                    // slot. If neither value matches, both bounds stay 0, Next returns 0, and the
                    // first slot is swapped with itself.
                    int firstIndexToReplace = 0;
                    int lastIndexToReplace = 0;
                    int notElement = shuffleList.First();

                    if (notFirstElementValue == shuffleList.First())
                    {
                        // Random.Next excludes its upper bound, so the swap slot is drawn from 1
                        // to Count-2. For [2,0,3,1] with notFirstElementValue 2 and a draw of 2,
                        // the list becomes [3,0,2,1]; with two songs Next(1,1) returns 1 and the
                        // pair is swapped.
                        firstIndexToReplace = 1;
                        lastIndexToReplace = (Playlist.SONGS.Count() - 1);
                        notElement = notFirstElementValue;
                    }
                    else if (notLastElementValue == shuffleList.Last())
                    {
                        // Checked only when the first slot did not match; draws come from 0 to
                        // Count-3. For [2,0,3,1] with notLastElementValue 1 and a draw of 1, the
                        // list becomes [2,1,3,0]; with two songs Next(0,0) returns 0 and the pair
                        // is swapped.
                        firstIndexToReplace = 0;
                        lastIndexToReplace = Playlist.SONGS.Count() - 2;
                        notElement = notLastElementValue;
                    }

                    Random rnd = new Random();
                    int indexToSwap = rnd.Next(firstIndexToReplace, lastIndexToReplace);

                    // elementToSwap is read, and IndexOf(notElement) evaluated, before slot
                    // indexToSwap is overwritten, so the two values trade places.
                    int elementToSwap = shuffleList[indexToSwap];
                    shuffleList[shuffleList.IndexOf(notElement)] = elementToSwap;

                    shuffleList[indexToSwap] = notElement;
                }
            }

            if (enableUiWhenFinished)
            {
                MainWindow.MW.Invoke(new Action(() =>
                {
                    MainWindow.enableUiElements(true);
                }));
            }
        }

        /// <summary>
        /// Keeps the order up to and including the current song and reshuffles only the rest. For
        /// [4,1,3,0,2] with currentlyPlaying 1, currentIndex is 1 and [3,0,2] is reshuffled and
        /// appended. If the current song is not in the list, IndexOf gives -1 and the whole list is
        /// reshuffled; with shuffle off or an empty list nothing changes.
        /// </summary>
        public static void randomizeShuffleList()
        {
            // if shuffle is activated
            if (Program.settings[0] && shuffleList.Count > 0)
            {
                // get the index number of the currently played song
                int currentIndex = shuffleList.IndexOf(Player.currentlyPlaying);

                // copy the list from the position of the currently played item to the last item
                List<int> partlyShuffleList = shuffleList.GetRange(currentIndex + 1, shuffleList.Count - currentIndex - 1);

                // delete all of the items after the currently played item 
                shuffleList.RemoveRange(currentIndex + 1, shuffleList.Count - currentIndex - 1);

                // randomize the list
                partlyShuffleList = partlyShuffleList.OrderBy(a => Guid.NewGuid()).ToList();

                // add the randomized list
                shuffleList.AddRange(partlyShuffleList);
            }
        }

        /* Press */
        public static void shufflePress()
        {
            PlayerControlButton.updatePlayerCtrlButton("button", "shuffle", -1);
        }

        /* Release */
        public static void shuffleRelease()
        {
            // The assignment inside Convert.ToInt16 flips the flag and passes its new value, 1
            // here, in one expression; the label is updated with the button only while the status
            // bar shows statusBarText[9].
            if (Program.settings[0] == false)
            {
                PlayerControlButton.updatePlayerCtrlButton(
                            MainWindow.MW.statusBarLabel.Text == PlayerControlButton.statusBarText[9] ? "button + label" : "button",
                            "shuffle",
                            Convert.ToInt16(
                                Program.settings[0] = true
                                )
                            );

                // A shuffle order is built only with playlist rows and a loaded track; the current
                // song is passed as the value to put first, and the worker re-enables the UI when
                // done.
                if (Playlist.playList.Rows.Count > 0 && Player.track != null)
                {
                    MainWindow.MW.BeginInvoke(new Action(() => {
                        rsBgWorker.RunWorkerAsync(new object[] { "createshufflelist_enableuiwhenfinished", Player.currentlyPlaying, -1, -1 });
                    }));
                }
            }
            else if (Program.settings[0])
            {
                // Reached whenever the flag was true; turning shuffle off passes 0 and has the
                // worker clear shuffleList.
                PlayerControlButton.updatePlayerCtrlButton(
                            MainWindow.MW.statusBarLabel.Text == PlayerControlButton.statusBarText[8] ? "button + label" : "button",
                            "shuffle",
                            Convert.ToInt16(
                                Program.settings[0] = false
                                )
                            );

                MainWindow.MW.BeginInvoke(new Action(() => {
                    rsBgWorker.RunWorkerAsync(new object[] { "deleteshufflelist" });
                }));
            }

            // Both branches end by returning focus to the playlist and saving the settings, so the
            // new flag persists.
            Playlist.focusOnPlayList(-1, -1);

            Program.writeSettingsToFile();
        }

        public static void repeatPress()
        {
            PlayerControlButton.updatePlayerCtrlButton("button", "repeat", -1);
        }

        public static void repeatRelease()
        {
            // Same toggle pattern on Program.settings[1], checking statusBarText[7] and [6];
            // unlike shuffle, no list work follows.
            if (Program.settings[1] == false)
            {
                PlayerControlButton.updatePlayerCtrlButton(
                            MainWindow.MW.statusBarLabel.Text == PlayerControlButton.statusBarText[7] ? "button + label" : "button",
                            "repeat",
                            Convert.ToInt16(
                                Program.settings[1] = true
                                )
                            );
            }
            else if (Program.settings[1])
            {
                PlayerControlButton.updatePlayerCtrlButton(
                            MainWindow.MW.statusBarLabel.Text == PlayerControlButton.statusBarText[6] ? "button + label" : "button",
                            "repeat",
                            Convert.ToInt16(
                                Program.settings[1] = false
                                )
                            );
            }

            Playlist.focusOnPlayList(-1, -1);

            Program.writeSettingsToFile();
        }


        /// <summary>
        /// args[0] names the command; the two create commands pass args[1] to args[3] as
        /// newFirstElementValue, notFirstElementValue and notLastElementValue and differ only in
        /// re-enabling the UI. Those elements must be boxed ints for the (int) casts, and an
        /// unknown command does nothing.
        /// </summary>
        public static void rsBgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
                args = e.Argument as object[];

                if ((String)(args[0]) == "createshufflelist")
                {
                    createShuffleList((int)(args[1]), (int)(args[2]), (int)(args[3]));
                    return;
                }
                else if ((String)(args[0]) == "createshufflelist_enableuiwhenfinished")
                {
                    createShuffleList((int)(args[1]), (int)(args[2]), (int)(args[3]), true);
                    return;
                }
                else if ((String)(args[0]) == "deleteshufflelist")
                {
                    shuffleList.Clear();
                    return;
                }
        }

        /* Events */
        /// <summary>
        /// Shuffle MouseEnter
        /// </summary>   
        public static void shuffle_MouseEnter(object sender, EventArgs e)
        {
            if (MainWindow.UI_Blocked) return;

            // Hover passes the current flag, Convert.ToInt16 turning true into 1 and false into 0.
            PlayerControlButton.updatePlayerCtrlButton("label", "shuffle", Convert.ToInt16(Program.settings[0]));
        }

        /// <summary>
        /// MouseDown
        /// </summary>   
        public static void shuffle_MouseDown(object sender, MouseEventArgs e)
        {
            if (MainWindow.UI_Blocked) return;

            // Presses are refused while rsBgWorker is busy, so the flag is not flipped again
            // before the last list job ends.
            if ((!rsBgWorker.IsBusy) && (PlayerControlButton.plCtrlBtnState == String.Empty))
            {
                if (e.Button == MouseButtons.Left)
                {
                    PlayerControlButton.plCtrlBtnState = "mousePressed";
                    RepeatShuffle.shufflePress();
                    return;
                }
                else
                {
                    PlayerControlButton.plCtrlBtnState = String.Empty;
                    PlayerControlButton.PlayerControlButton_Leave(sender, null);
                }
            }
        }

        /// <summary>
        /// MouseUp
        /// </summary>   
        public static void shuffle_MouseUp(object sender, MouseEventArgs e)
        {
            if (MainWindow.UI_Blocked) return;

            // Checked again at release because shuffleRelease starts rsBgWorker, and
            // RunWorkerAsync throws on a busy worker.
            if (e.Button == MouseButtons.Left && PlayerControlButton.plCtrlBtnState == "mousePressed"
                && (!rsBgWorker.IsBusy)
                )
            {
                PlayerControlButton.plCtrlBtnState = String.Empty;

                shuffleRelease();
                return;
            }
            else
            {
                PlayerControlButton.PlayerControlButton_Leave(sender, null);
            }
        }

        /// <summary>
        /// Repeat MouseEnter
        /// </summary>   
        public static void repeat_MouseEnter(object sender, EventArgs e)
        {
            if (MainWindow.UI_Blocked) return;

            PlayerControlButton.updatePlayerCtrlButton("label", "repeat", Convert.ToInt16(Program.settings[1]));
        }

        /// <summary>
        /// MouseDown
        /// </summary>   
        public static void repeat_MouseDown(object sender, MouseEventArgs e)
        {
            if (MainWindow.UI_Blocked) return;

            // Repeat starts no worker, so only the shared state gates the press.
            if (PlayerControlButton.plCtrlBtnState == String.Empty)
            {
                if (e.Button == MouseButtons.Left)
                {
                    PlayerControlButton.plCtrlBtnState = "mousePressed";
                    RepeatShuffle.repeatPress();
                    return;
                }
                else
                {
                    PlayerControlButton.plCtrlBtnState = String.Empty;
                    PlayerControlButton.PlayerControlButton_Leave(sender, null);
                }
            }
        }

        /// <summary>
        /// MouseUp
        /// </summary>   
        public static void repeat_MouseUp(object sender, MouseEventArgs e)
        {
            if (MainWindow.UI_Blocked) return;

            if (e.Button == MouseButtons.Left && PlayerControlButton.plCtrlBtnState == "mousePressed"
                )
            {
                PlayerControlButton.plCtrlBtnState = String.Empty;

                repeatRelease();
                return;
            }
            else
            {
                PlayerControlButton.PlayerControlButton_Leave(sender, null);
            }
        } 
    }
}
