/*
 * Sets up the round, flat player control buttons, swaps their images and status bar text to match
 * each button's state, and drives them from single-key shortcuts. createButton places several
 * buttons relative to others, so prev, play_pause, stop and next must be created in that order.
 * addFiles and addFolder come before mute, shuffle and repeat. plCtrlBtnState is shared with
 * PlMenu and the press handlers and allows one press at a time. KeyDown starts a press and calls
 * the button's press action, the key up of that same key ends it with the release action, and the
 * leave handler restores a mouse-pressed button.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using evdelix.Properties;

namespace evdelix {
   static class PlayerControlButton
   {
      /// <summary>
      /// Read by index in updatePlayerCtrlButton; toggle entries name the action a click would
      /// take, so "Turn shuffle on" shows while shuffle is off.
      /// </summary>
      public static readonly string[] statusBarText = new string[13] {"Previous track", "Next track", "Play", "Pause", "Stop", "Add folder", "Turn repeat off", "Turn repeat on", "Turn shuffle off", "Turn shuffle on", "Mute off", "Mute on", "Add file(s)" };
      /// <summary>
      /// The one shortcut key whose press is in progress; Keys.None when idle.
      /// </summary>
      private static Keys keyPressed = Keys.None;
      /// <summary>
      /// Compared with the whole KeyData, so a key combined with a modifier such as Shift does not
      /// match.
      /// </summary>
      public static Keys[] plCtrlBtnsKeys = new Keys[] { Keys.Z, Keys.X, Keys.C, Keys.V, Keys.B, Keys.N, Keys.M, Keys.S, Keys.R };

      /// <summary>
      /// Empty when idle, "keyPressed" between a shortcut's key down and key up; "mousePressed"
      /// marks a mouse press. PlMenu.OnOpening refuses to open while it is not empty.
      /// </summary>
      public static string plCtrlBtnState = String.Empty;

      /// <summary>
      /// Applies the shared flat look and the 75 by 75 size, then places the button by name; a name
      /// matched by no branch leaves Location untouched.
      /// </summary>
      public static void createButton(Button button, string name, string tag, Image image)
      {
         button.Name = name;
         button.Tag = tag;
         button.Image = image;
         button.BackColor = Color.White;
         button.BackgroundImageLayout = ImageLayout.None;
         button.Cursor = Cursors.Hand;
         // Borders and hover and press colours are removed, so only the image shows state.
         button.FlatAppearance.BorderSize = 0;
         button.FlatAppearance.MouseDownBackColor = Color.Transparent;
         button.FlatAppearance.MouseOverBackColor = Color.Transparent;
         button.FlatStyle = FlatStyle.Flat;
         button.ForeColor = Color.White;
         button.Margin = new Padding(0);
         button.Size = new Size(75, 75);
         button.TabIndex = 0;
         button.TabStop = false;
         button.UseVisualStyleBackColor = false;
         if (name == "prev") button.Location = new Point(MainWindow.prev_x, MainWindow.spacing2);
         // Buttons are 75 pixels wide plus spacing1 apart: with prev at X 10 and spacing1 5,
         // play_pause lands at X 90.
         if (name == "play_pause") button.Location = new Point(PrevNext.prev.Location.X+75+MainWindow.spacing1, MainWindow.spacing2);
         if (name == "stop") button.Location = new Point(PlayPause.play_pause.Location.X+75+MainWindow.spacing1, MainWindow.spacing2);
         if (name == "next") button.Location = new Point(Stop.stop.Location.X+75+MainWindow.spacing1, MainWindow.spacing2);
         // The add buttons stack below the position and volume panel, with addFolder one button
         // height plus spacing1 under addFiles.
         if (name == "addFiles") button.Location = new Point(MainWindow.prev_x, MainWindow.MW.positionVolumePanel.Location.Y+MainWindow.MW.positionVolumePanel.Height+MainWindow.spacing2);
         if (name == "addFolder") button.Location = new Point(MainWindow.prev_x, MainWindow.MW.positionVolumePanel.Location.Y+MainWindow.MW.positionVolumePanel.Height+MainWindow.spacing2+75+MainWindow.spacing1);
         // Mute sits 41 pixels left of next and 5 below the top of addFiles; shuffle and repeat
         // sit 5 above the top of addFolder, under stop and next.
         if (name == "mute") button.Location = new Point(PrevNext.next.Location.X-41, Add.addFiles.Location.Y+5);
         if (name == "shuffle") button.Location = new Point(Stop.stop.Location.X, Add.addFolder.Location.Y-5);
         if (name == "repeat") button.Location = new Point(PrevNext.next.Location.X, Add.addFolder.Location.Y-5);
      }

      /// <summary>
      /// updatingWhat is tested with Contains, so "button + label" sets both the image and the
      /// status bar text. highlightedBackImage -1 shows the plain back image on the button only, 0
      /// the normal image and 1 the lit "On" image. Each change is followed by Refresh so it paints
      /// at once. A tag matched by no case changes nothing.
      /// </summary>
      public static void updatePlayerCtrlButton(string updatingWhat, string buttonTag, int highlightedBackImage = 0)
      {
         switch (buttonTag)
         {
            // Play shows the same "Play" text in both states; only the image differs.
            case "play": switch (highlightedBackImage) {
                  case -1: if (updatingWhat.Contains("button")) {
                           PlayPause.play_pause.Image = Resources.backImage;
                           PlayPause.play_pause.Refresh();
                        }
                        break;
                  case 0: if (updatingWhat.Contains("button")) {
                           PlayPause.play_pause.Image = Resources.playImage;
                           PlayPause.play_pause.Refresh();
                        }
                        if (updatingWhat.Contains("label")) {
                           MainWindow.MW.statusBarLabel.Text = statusBarText[2];
                           MainWindow.MW.statusBarLabel.Refresh();
                        }
                        break;
                  case 1: if (updatingWhat.Contains("button")) {
                           PlayPause.play_pause.Image = Resources.playImageOn;
                           PlayPause.play_pause.Refresh();
                        }
                        if (updatingWhat.Contains("label")) {
                           MainWindow.MW.statusBarLabel.Text = statusBarText[2];
                           MainWindow.MW.statusBarLabel.Refresh();
                        }
                        break;
               }
               break;
            // Pause, stop, prev and next show one image for both states 0 and 1.
            case "pause": switch (highlightedBackImage) {
                  case -1: if (updatingWhat.Contains("button")) {
                           PlayPause.play_pause.Image = Resources.backImage;
                           PlayPause.play_pause.Refresh();
                        }
                        break;
                  case 0: case 1: if (updatingWhat.Contains("button")) {
                           PlayPause.play_pause.Image = Resources.pauseImageOn;
                           PlayPause.play_pause.Refresh();
                        }
                        if (updatingWhat.Contains("label")) {
                           MainWindow.MW.statusBarLabel.Text = statusBarText[3];
                           MainWindow.MW.statusBarLabel.Refresh();
                        }
                        break;
               }
               break;
            case "stop": switch (highlightedBackImage) {
                  case -1: if (updatingWhat.Contains("button")) {
                           Stop.stop.Image = Resources.backImage;
                           Stop.stop.Refresh();
                        }
                        break;
                  case 0: case 1: if (updatingWhat.Contains("button")) {
                           Stop.stop.Image = Resources.stopImage;
                           Stop.stop.Refresh();
                        }
                        if (updatingWhat.Contains("label")) {
                           MainWindow.MW.statusBarLabel.Text = statusBarText[4];
                           MainWindow.MW.statusBarLabel.Refresh();
                        }
                        break;
               }
               break;
            case "prev": switch (highlightedBackImage) {
                  case -1: if (updatingWhat.Contains("button")) {
                           PrevNext.prev.Image = Resources.backImage;
                           PrevNext.prev.Refresh();
                        }
                        break;
                  case 0: case 1: if (updatingWhat.Contains("button")) {
                           PrevNext.prev.Image = Resources.prevImage;
                           PrevNext.prev.Refresh();
                        }
                        if (updatingWhat.Contains("label")) {
                           MainWindow.MW.statusBarLabel.Text = statusBarText[0];
                           MainWindow.MW.statusBarLabel.Refresh();
                        }
                        break;
               }
               break;
            case "next": switch (highlightedBackImage) {
                  case -1: if (updatingWhat.Contains("button")) {
                           PrevNext.next.Image = Resources.backImage;
                           PrevNext.next.Refresh();
                        }
                        break;
                  case 0: case 1: if (updatingWhat.Contains("button")) {
                           PrevNext.next.Image = Resources.nextImage;
                           PrevNext.next.Refresh();
                        }
                        if (updatingWhat.Contains("label")) {
                           MainWindow.MW.statusBarLabel.Text = statusBarText[1];
                           MainWindow.MW.statusBarLabel.Refresh();
                        }
                        break;
               }
               break;
            // The add buttons first switch on the exact updatingWhat: "label" alone writes the
            // button's hint, while "button" or "button + label" sets the image, and the latter
            // also clears the status bar in state 0 or 1. Any other string changes nothing.
            case "addfiles":
               switch (updatingWhat) {
                  case "label": if (updatingWhat.Contains("label")) {
                           MainWindow.MW.statusBarLabel.Text = statusBarText[12];
                           MainWindow.MW.statusBarLabel.Refresh();
                        }
                        break;
                  case "button":
                  case "button + label":
                     switch (highlightedBackImage) {
                        case -1: if (updatingWhat.Contains("button")) {
                                 Add.addFiles.Image = Resources.backImage;
                                 Add.addFiles.Refresh();
                              }
                              break;
                        case 0: if (updatingWhat.Contains("button")) {
                                 Add.addFiles.Image = Resources.addFilesImage;
                                 Add.addFiles.Refresh();
                              }
                              if (updatingWhat.Contains("label")) {
                                 MainWindow.MW.statusBarLabel.Text = "";
                                 MainWindow.MW.statusBarLabel.Refresh();
                              }
                              break;
                        case 1: if (updatingWhat.Contains("button")) {
                                 Add.addFiles.Image = Resources.addFilesImageOn;
                                 Add.addFiles.Refresh();
                              }
                              if (updatingWhat.Contains("label")) {
                                 MainWindow.MW.statusBarLabel.Text = "";
                                 MainWindow.MW.statusBarLabel.Refresh();
                              }
                              break;
                     }
                     break;
               }
               break;
            case "addfolder":
               switch (updatingWhat) {
                  case "label": if (updatingWhat.Contains("label")) {
                           MainWindow.MW.statusBarLabel.Text = statusBarText[5];
                           MainWindow.MW.statusBarLabel.Refresh();
                        }
                        break;
                  case "button":
                  case "button + label":
                     switch (highlightedBackImage) {
                        case -1: if (updatingWhat.Contains("button")) {
                                 Add.addFolder.Image = Resources.backImage;
                                 Add.addFolder.Refresh();
                              }
                              break;
                        case 0: if (updatingWhat.Contains("label")) {
                                 MainWindow.MW.statusBarLabel.Text = "";
                                 MainWindow.MW.statusBarLabel.Refresh();
                              }
                              if (updatingWhat.Contains("button")) {
                                 Add.addFolder.Image = Resources.addFolderImage;
                                 Add.addFolder.Refresh();
                              }
                              break;
                        case 1: if (updatingWhat.Contains("button")) {
                                 Add.addFolder.Image = Resources.addFolderImageOn;
                                 Add.addFolder.Refresh();
                              }
                              if (updatingWhat.Contains("label")) {
                                 MainWindow.MW.statusBarLabel.Text = "";
                                 MainWindow.MW.statusBarLabel.Refresh();
                              }
                              break;
                     }
                     break;
               }
               break;
            // Shuffle, repeat and mute take 0 as off and 1 as on, and their label offers the
            // opposite action; shuffle at 1 shows "Turn shuffle off".
            case "shuffle": switch (highlightedBackImage) {
                  case -1: if (updatingWhat.Contains("button")) RepeatShuffle.shuffle.Image = Resources.backImage;
                        // Refresh here runs whatever updatingWhat asks, since only the image line
                        // is inside the if; the mute case at -1 works the same way.
                        RepeatShuffle.shuffle.Refresh(); break;
                  case 0: if (updatingWhat.Contains("button")) {
                           RepeatShuffle.shuffle.Image = Resources.shuffleImage;
                           RepeatShuffle.shuffle.Refresh();
                        }
                        if (updatingWhat.Contains("label")) {
                           MainWindow.MW.statusBarLabel.Text = statusBarText[9];
                           MainWindow.MW.statusBarLabel.Refresh();
                        }
                        break;
                  case 1: if (updatingWhat.Contains("button")) {
                           RepeatShuffle.shuffle.Image = Resources.shuffleImageOn;
                           RepeatShuffle.shuffle.Refresh();
                        }
                        if (updatingWhat.Contains("label")) {
                           MainWindow.MW.statusBarLabel.Text = statusBarText[8];
                           MainWindow.MW.statusBarLabel.Refresh();
                        }
                        break;
               }                               
               break;
            case "repeat": switch (highlightedBackImage) {
                  case -1: if (updatingWhat.Contains("button")) {
                           RepeatShuffle.repeat.Image = Resources.backImage;
                           RepeatShuffle.repeat.Refresh();
                        }
                        break;
                  case 0: if (updatingWhat.Contains("button")) {
                           RepeatShuffle.repeat.Image = Resources.repeatImage;
                           RepeatShuffle.repeat.Refresh();
                        }
                        if (updatingWhat.Contains("label")) {
                           MainWindow.MW.statusBarLabel.Text = statusBarText[7];
                           MainWindow.MW.statusBarLabel.Refresh();
                        }
                        break;
                  case 1: if (updatingWhat.Contains("button")) {
                           RepeatShuffle.repeat.Image = Resources.repeatImageOn;
                           RepeatShuffle.repeat.Refresh();
                        }
                        if (updatingWhat.Contains("label")) {
                           MainWindow.MW.statusBarLabel.Text = statusBarText[6];
                           MainWindow.MW.statusBarLabel.Refresh();
                        }
                        break;
               }
               break;
            case "mute": switch (highlightedBackImage) {
                  case -1: if (updatingWhat.Contains("button")) Mute.mute.Image = Resources.backImage;
                        Mute.mute.Refresh(); break;
                  case 0: if (updatingWhat.Contains("button")) {
                           Mute.mute.Image = Resources.muteImage;
                           Mute.mute.Refresh();
                        }
                        if (updatingWhat.Contains("label")) {
                           MainWindow.MW.statusBarLabel.Text = statusBarText[11];
                           MainWindow.MW.statusBarLabel.Refresh();
                        }
                        break;
                  case 1: if (updatingWhat.Contains("button")) {
                           Mute.mute.Image = Resources.muteImageOn;
                           Mute.mute.Refresh();
                        }
                        if (updatingWhat.Contains("label")) {
                           MainWindow.MW.statusBarLabel.Text = statusBarText[10];
                           MainWindow.MW.statusBarLabel.Refresh();
                        }
                        break;
               }
               break;
         }
      }

      /// <summary>
      /// Clips the button to an ellipse inset by diameter on each side: a 75 by 75 button gets a 73
      /// by 73 ellipse at (1, 1), so the corners are neither drawn nor part of the control.
      /// </summary>
      public static void PlayerControlButton_Paint(object sender, PaintEventArgs e)
      {
         Button button = sender as Button;
         int diameter = 1;
         GraphicsPath path = new GraphicsPath();
         path.AddEllipse(diameter, diameter, button.Width - (2 * diameter), button.Height - (2 * diameter));
         Region oldRegion = button.Region;
         button.Region = new Region(path);
         // The region keeps its own copy of the path, and the last paint's region is done with.
         path.Dispose();
         oldRegion?.Dispose();
      }

      public static void PlayerControlButton_KeyDown(object sender, KeyEventArgs e)
      {
         // Key presses are dropped while the UI is blocked, a drag or playlist animation is under
         // way, or any button press is already active.
         if (MainWindow.UI_Blocked || PlScroll.plScrollGrabbed || TrackBar.grabbed || Volume.mouseDown || Playlist.plMousePressed || MainWindow.playlist_animating || plCtrlBtnState != string.Empty) {
            e.SuppressKeyPress = true;
            return;
         }
                  
         // Key presses for plCtrlButtons

         if (plCtrlBtnsKeys.Contains(e.KeyData)) {
            if (plCtrlBtnState != string.Empty) {
               e.SuppressKeyPress = true;
               return;
            }
            // The key and state are recorded before the press action runs, so the matching key up
            // can find this exact key and PlMenu stays closed meanwhile.
            keyPressed = e.KeyData;
            plCtrlBtnState = "keyPressed";

            if (e.KeyData == Keys.X) PlayPause.playPausePress();
            else if (e.KeyData == Keys.C) Stop.stopPress();
            else if (e.KeyData == Keys.Z) PrevNext.prevPress();
            else if (e.KeyData == Keys.V) PrevNext.nextPress();
            else if (e.KeyData == Keys.B) Add.addFilesPress();
            else if (e.KeyData == Keys.N) Add.addFolderPress();
            else if (e.KeyData == Keys.M) Mute.mutePress();
            else if (e.KeyData == Keys.R) RepeatShuffle.repeatPress();
            else if (e.KeyData == Keys.S) {
               // Shuffle's press is skipped while its worker runs, but the state is still set, so
               // the key's release clears it.
               if (!RepeatShuffle.rsBgWorker.IsBusy) RepeatShuffle.shufflePress();
            }
         }
      }

      public static void PlayerControlButton_KeyUp(object sender, KeyEventArgs e)
      {
         // Same guards as KeyDown without the plCtrlBtnState test, so a held key can still be
         // released.
         if (MainWindow.UI_Blocked || PlScroll.plScrollGrabbed || TrackBar.grabbed || Volume.mouseDown || Playlist.plMousePressed || MainWindow.playlist_animating)
         {
            // The held key's release still ends its press, with no action, so later keys work.
            if (e.KeyData == keyPressed) { keyPressed = Keys.None; plCtrlBtnState = string.Empty; }
            e.SuppressKeyPress = true;
            return;
         }

         // Key presses for plCtrlButtons

         if (plCtrlBtnsKeys.Contains(e.KeyData)) {
            // A key released during a mouse press is ignored and the mouse press stays active.
            if (plCtrlBtnState == "mousePressed") {
               e.SuppressKeyPress = true;
               return;
            }
            // Only releasing the key that started the press ends it; releasing another listed key
            // returns with nothing done.
            if (e.KeyData == keyPressed) {
               keyPressed = Keys.None;
               plCtrlBtnState = string.Empty;
            } else {
               return;
            }

            // The release action runs after the state has been cleared.
            if (e.KeyData == Keys.X) PlayPause.playPauseRelease();
            else if (e.KeyData == Keys.C) Stop.stopRelease();
            else if (e.KeyData == Keys.Z) PrevNext.prevRelease();
            else if (e.KeyData == Keys.V) PrevNext.nextRelease();
            else if (e.KeyData == Keys.B) Add.addFilesRelease();
            else if (e.KeyData == Keys.N) Add.addFolderRelease();
            else if (e.KeyData == Keys.M) Mute.muteRelease();
            else if (e.KeyData == Keys.R) RepeatShuffle.repeatRelease();
            else if (e.KeyData == Keys.S) {
               // Skipped while the shuffle worker is busy; the press state is already cleared
               // either way.
               if (!RepeatShuffle.rsBgWorker.IsBusy) RepeatShuffle.shuffleRelease();
            }            
         }
      }

      /// <summary>
      /// Acts only during a mouse press: it restores the button's resting image, clears the press
      /// state and returns focus to the playlist when it has rows.
      /// </summary>
      public static void PlayerControlButton_Leave(object sender, EventArgs e)
      {
         if (plCtrlBtnState == "mousePressed") {
            Debug.WriteLine("PlayerControlButton left");
            if (sender == PrevNext.prev) updatePlayerCtrlButton("button", "prev", 0);
            else if (sender == PlayPause.play_pause) {
               // play_pause passes its current Tag as the tag and uses the lit image while a track
               // is loaded; the status bar is rewritten only when it already shows "Play".
               if (Player.track != null) updatePlayerCtrlButton(MainWindow.MW.statusBarLabel.Text == statusBarText[2] ? "button + label" : "button", PlayPause.play_pause.Tag.ToString(), 1);
               else if (Player.track == null) updatePlayerCtrlButton(MainWindow.MW.statusBarLabel.Text == statusBarText[2] ? "button + label" : "button", PlayPause.play_pause.Tag.ToString(), 0);
            }
            else if (sender == Stop.stop) updatePlayerCtrlButton("button", "stop", 0);
            else if (sender == PrevNext.next) updatePlayerCtrlButton("button", "next", 0);
            else if (sender == Add.addFiles) updatePlayerCtrlButton("button + label", "addfiles", 0);
            else if (sender == Add.addFolder) updatePlayerCtrlButton("button + label", "addfolder", 0);
            else if (sender == Mute.mute) {
               // Mute, repeat and shuffle read their state from Program.settings[3], [1] and [0]
               // as a number; the label is rewritten only when it shows that button's state-0
               // hint.
               updatePlayerCtrlButton(MainWindow.MW.statusBarLabel.Text == statusBarText[11] ? "button + label" : "button", "mute", Convert.ToInt16(Program.settings[3]));
            } else if (sender == RepeatShuffle.repeat) {
               updatePlayerCtrlButton(MainWindow.MW.statusBarLabel.Text == statusBarText[7] ? "button + label" : "button", "repeat", Convert.ToInt16(Program.settings[1]));
            } else if (sender == RepeatShuffle.shuffle) {
               updatePlayerCtrlButton(MainWindow.MW.statusBarLabel.Text == statusBarText[9] ? "button + label" : "button", "shuffle", Convert.ToInt16(Program.settings[0]));
            }
            PlayerControlButton.plCtrlBtnState = String.Empty;
            if (Playlist.playList.Rows.Count > 0) Playlist.focusOnPlayList(-1, -1);
         }
      }
   }
}
