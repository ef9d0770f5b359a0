/*
 * A button that toggles mute and also carries a helper for volume changes. It is built and painted
 * through PlayerControlButton's shared routines. A press counts only as a left mouse-down followed
 * by a left mouse-up while PlayerControlButton.plCtrlBtnState is "mousePressed". The toggle itself
 * is handed to Volume.volumeBgWorker as "muteOn" or "muteOff", chosen by Program.settings[3]. The
 * mouse handlers return at once while MainWindow.UI_Blocked is set.
 */
namespace evdelix
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    internal class Mute : Button
    {
        public static Mute mute = null;

        public static int prevVolumeButtonPos = -1;

        public Mute(string name, string tag, Image image)
        {
            PlayerControlButton.createButton(this, name, tag, image);
            // The control paints itself with double buffering. Because it is not selectable, it
            // cannot take focus when clicked.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.Selectable, false);
            UpdateStyles();

            Paint += PlayerControlButton.PlayerControlButton_Paint;
            Leave += PlayerControlButton.PlayerControlButton_Leave;

            MouseEnter += mute_MouseEnter;
            MouseDown += mute_MouseDown;
            MouseUp += mute_MouseUp;
        }

        /// <summary>
        /// Each step feeds the next: a position becomes a button position, then a volume value,
        /// then a label x. The volume is finally set from the button position, so the order must
        /// stay.
        /// </summary>
        public static void volumeChangeScenario(int position)
        {
            Volume.volumeButtonPos = Volume.calcNewVolumeButtonPos(position);
            Volume.volumeValue = Volume.volumePosToValue(Volume.volumeButtonPos);
            Volume.volumeValueLabelPosX = Volume.calcNewVolumeValueLabelPosX(Volume.volumeValue);
            Volume.setVolume(Volume.volumeButtonPos);
        }

        public static void mutePress()
        {
            PlayerControlButton.updatePlayerCtrlButton("button", "mute", -1);
        }

        public static void muteRelease()
        {
            // settings[3] false queues "muteOn" and true queues "muteOff". Nothing is queued while
            // the worker is busy, so a click at that moment has no effect.
            if (!Program.settings[3])
            {
                if (!Volume.volumeBgWorker.IsBusy)
                {
                    MainWindow.MW.BeginInvoke(
                        new Action(() => Volume.volumeBgWorker.RunWorkerAsync(new object[] {"muteOn"})));
                }
            }
            else if (Program.settings[3] && !Volume.volumeBgWorker.IsBusy)
            {
                MainWindow.MW.BeginInvoke(new Action(() => Volume.volumeBgWorker.RunWorkerAsync(new object[] {"muteOff"})));
            }

            Playlist.focusOnPlayList(-1, -1);
        }

        public static void mute_MouseEnter(object sender, EventArgs e)
        {
            if (MainWindow.UI_Blocked)
            {
                return;
            }

            // Convert.ToInt16 turns settings[3] into 1 when true and 0 when false for the label
            // state.
            PlayerControlButton.updatePlayerCtrlButton("label", "mute", Convert.ToInt16(Program.settings[3]));
        }

        public static void mute_MouseDown(object sender, MouseEventArgs e)
        {
            if (MainWindow.UI_Blocked)
            {
                return;
            }

            // Only acts when no control button press is in progress. A press with any button other
            // than the left clears the state and runs the shared leave handler.
            if (PlayerControlButton.plCtrlBtnState == string.Empty)
            {
                if (e.Button == MouseButtons.Left)
                {
                    PlayerControlButton.plCtrlBtnState = "mousePressed";
                    mutePress();
                }
                else
                {
                    PlayerControlButton.plCtrlBtnState = string.Empty;
                    PlayerControlButton.PlayerControlButton_Leave(sender, null);
                }
            }
        }

        public static void mute_MouseUp(object sender, MouseEventArgs e)
        {
            if (MainWindow.UI_Blocked)
            {
                return;
            }

            // Anything else, including a release of another mouse button, runs the shared leave
            // handler without toggling.
            if (e.Button == MouseButtons.Left && PlayerControlButton.plCtrlBtnState == "mousePressed")
            {
                PlayerControlButton.plCtrlBtnState = string.Empty;
                muteRelease();
            }
            else
            {
                PlayerControlButton.PlayerControlButton_Leave(sender, null);
            }
        }
    }
}
