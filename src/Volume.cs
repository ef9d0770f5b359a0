/*
 * Drives the vertical volume slider. The mouse handlers on the volume button and bar start a
 * background worker with a command array, and only while it is idle, so events that arrive while
 * it is busy are dropped. The worker gets the new button coordinate from BarMovement, turns it
 * into a volume value and label offset, sets the sound volume and reports a numbered code;
 * UpdateUI then moves the button and level bar, updates the value label and redraws the mute
 * button. The bottom of the bar, panel height minus button height, means silence and muted, and
 * Mute.prevVolumeButtonPos keeps the last position above it for unmuting.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

//background worker tasks in the module: volumeBgWorker_DoWork and volumeBgWorker_UpdateUI

namespace evdelix
{
	static class Volume
	{
		/// <summary>
		/// Progress reports are how every result reaches UpdateUI, so WorkerReportsProgress must
		/// stay on.
		/// </summary>
		public static BackgroundWorker volumeBgWorker = new BackgroundWorker { WorkerReportsProgress = true };
		public static object[] args = null;

		/// <summary>
		/// Whether the last computed position was the bottom; UpdateUI compares it with
		/// Program.settings[3] to decide whether to redraw the mute button.
		/// </summary>
		private static bool buttonAtBottom = false;
		/// <summary>
		/// Target coordinate for progress code 5.
		/// </summary>
		private static int newButtonPos = -1;
		/// <summary>
		/// These three hold the last computed results, written by DoWork and read by UpdateUI; -1
		/// until the first computation.
		/// </summary>
		public static int volumeButtonPos = -1;
		public static int volumeValue = -1;
		public static int volumeValueLabelPosX = -1;

		/// <summary>
		/// Set by the MouseDown handlers and cleared by volumeMouseUpScenario; the MouseMove
		/// handlers start the worker only while it is true.
		/// </summary>
		public static bool mouseDown = false;

		/// <summary>
		/// When not -1, a keyboard step stores it as the pre-mute position instead of the button's
		/// current Y.
		/// </summary>
		public static int temp_volumeButtonPos = -1;

		//FUNCTIONS:

		public static void volumeMouseUpScenario (int y = -1)
		{
			// Without a coordinate the button's current Y is used.
			if (y == -1)
				y = MainWindow.MW.volumeButton.Location.Y;
			// Any position above the bottom drops the saved pre-mute position, so a later
			// "muteOff" finds nothing to restore and reports code 4.
			if (y != MainWindow.MW.volumePanel.Height - MainWindow.MW.volumeButton.Height) {
				Mute.prevVolumeButtonPos = -1;
			}
			mouseDown = false;
			Program.writeSettingsToFile();
		}

		/// <summary>
		/// With an explicit coordinate, it reports progress 5 to move the button there, and
		/// buttonAtBottom is left unchanged. Otherwise it reads BarMovement.mutableButtonCoor and
		/// updates buttonAtBottom.
		/// </summary>
		public static int calcNewVolumeButtonPos (int buttonImpCoor = -1)
		{			
			int buttonCoor = -1;
			if (buttonImpCoor != -1) {
				buttonCoor = buttonImpCoor;
				newButtonPos = buttonImpCoor;
				volumeBgWorker.ReportProgress (5);
			} else {
				buttonCoor = BarMovement.mutableButtonCoor;				
				// A coordinate below the bottom leaves buttonAtBottom unchanged.
				if (buttonCoor == MainWindow.MW.volumePanel.Height - MainWindow.MW.volumeButton.Height) {
					buttonAtBottom = true;
				} else if (buttonCoor < MainWindow.MW.volumePanel.Height - MainWindow.MW.volumeButton.Height) {
					buttonAtBottom = false;
				}
			}
			return buttonCoor;
		}

		public static int calcNewVolumeValueLabelPosX (int volumeValue)
		{
			// The offset shrinks by 5 px per extra digit: 100 gives +11, 10 to 99 give +16, and
			// lower values, negatives included, give +21.
			if (volumeValue == 100)
				return (MainWindow.MW.volumeLabel.Location.X + 11); // i.e. move volumeValue 11 px to the right
			else if (volumeValue >= 10)
				return (MainWindow.MW.volumeLabel.Location.X + 16); // i.e. move volumeValue 16 px to the right
			else
				return (MainWindow.MW.volumeLabel.Location.X + 21); // i.e. move volumeValue 21 px to the right
		}

		public static int volumePosToValue(int buttonImpCoor)
		{
			// Twice the distance above the bottom: with a bottom of 50, coordinate 0 gives 100, 20
			// gives 60 and 50 gives 0.
			return (MainWindow.MW.volumePanel.Height - MainWindow.MW.volumeButton.Height
				- buttonImpCoor) * 2;
		}

		public static void setVolume (int volumeButtonPos)
		{
			// Linear from 1.0 at the top to 0.0 at the bottom; the cast makes the division a float
			// one, so a bottom of 50 and position 20 give 1 - 0.4 = 0.6.
			Player.soundInterface.SoundVolume = 1.0f - (float)volumeButtonPos / (MainWindow.MW.volumePanel.Height - MainWindow.MW.volumeButton.Height);
		}

		private static void updateMuteButton (bool highlightedButton)
		{
			if (highlightedButton) {
				// Stores the new mute state in Program.settings[3] and passes it to the button as
				// 1 or 0.
				PlayerControlButton.updatePlayerCtrlButton ("button", "mute", Convert.ToInt16 (Program.settings[3] = true));
				MainWindow.MW.statusBarLabel.Text = "";
			} else if (!highlightedButton) {
				PlayerControlButton.updatePlayerCtrlButton ("button", "mute", Convert.ToInt16 (Program.settings[3] = false));
				MainWindow.MW.statusBarLabel.Text = "";
			}
		}

		public static void updateVolumeButton (int x, int y)
		{
			// The level bar and the button are moved to the same point before the bar is
			// repainted.
			MainWindow.MW.volumeLevelBar.Location = new System.Drawing.Point (x, y);
			MainWindow.MW.volumeButton.Location = new System.Drawing.Point (x, y);
			MainWindow.MW.volumeBar.Refresh ();
		}

		public static void updateVolumeValueLabel (int volumeValueLabelPosX, int volumeValue)
		{
			MainWindow.MW.volumeValue.Text = volumeValue.ToString ();
			MainWindow.MW.volumeValue.Location = new System.Drawing.Point (
				volumeValueLabelPosX, MainWindow.MW.volumeValue.Location.Y);
			MainWindow.MW.volumeValue.Refresh ();						
		}

		//INPUT CONTROLLERS:

		///control volume with mouse:

		public static void volumeButton_MouseDown (object sender, MouseEventArgs e)
		{
			// Starts only on a left press while no player control button is active and the worker
			// is idle.
			if (PlayerControlButton.plCtrlBtnState == string.Empty && 
				e.Button == MouseButtons.Left && !Volume.volumeBgWorker.IsBusy) {

				// A position above the bottom is saved so that unmuting can return to it.
				if (MainWindow.MW.volumeButton.Location.Y !=
					MainWindow.MW.volumePanel.Height - MainWindow.MW.volumeButton.Height) {
					Mute.prevVolumeButtonPos = MainWindow.MW.volumeButton.Location.Y;
				}

				// Starting the worker through BeginInvoke defers it until this mouse event is
				// fully handled. A start queued behind another finds the worker busy and is dropped.
				MainWindow.MW.BeginInvoke (new Action (() => {
					if (!Volume.volumeBgWorker.IsBusy) Volume.volumeBgWorker.RunWorkerAsync (new object[] {"buttonMouseDown", sender, e});
				}));
				// Set at once, although the worker start waits for the queued action.
				mouseDown = true;
			}
		}

		public static void volumeButton_MouseMove (object sender, MouseEventArgs e)
		{
			// IsBusy is checked again inside the queued action, as the worker may have started in
			// between.
			if (mouseDown && !Volume.volumeBgWorker.IsBusy) {
				MainWindow.MW.BeginInvoke (new Action (() => {
					if (!Volume.volumeBgWorker.IsBusy) Volume.volumeBgWorker.RunWorkerAsync (new object[] {"buttonMouseMove", sender, e});
				}));
				
			}
		}

		public static void volumeButton_MouseUp (object sender, MouseEventArgs e)
		{
			// Runs for any mouse button.
			if (PlayerControlButton.plCtrlBtnState == string.Empty) {
				volumeMouseUpScenario();
			}
		}

		public static void volumeBar_MouseDown (object sender, MouseEventArgs e)
		{
			if (PlayerControlButton.plCtrlBtnState == string.Empty &&
				e.Button == MouseButtons.Left && !Volume.volumeBgWorker.IsBusy) {

				// Same rules as volumeButton_MouseDown, for a press on the bar.
				if (MainWindow.MW.volumeButton.Location.Y !=
					MainWindow.MW.volumePanel.Height - MainWindow.MW.volumeButton.Height) {
					Mute.prevVolumeButtonPos = MainWindow.MW.volumeButton.Location.Y;
				}

				MainWindow.MW.BeginInvoke (new Action (() => {
					if (!Volume.volumeBgWorker.IsBusy) Volume.volumeBgWorker.RunWorkerAsync (new object[] {"barMouseDown", sender, e});
				}));
				mouseDown = true;
			}
		}

		public static void volumeBar_MouseMove (object sender, MouseEventArgs e)
		{
			if (mouseDown && !Volume.volumeBgWorker.IsBusy) {
				MainWindow.MW.BeginInvoke (new Action (() => {
					if (!Volume.volumeBgWorker.IsBusy) Volume.volumeBgWorker.RunWorkerAsync (new object[] {"barMouseMove", sender, e});
				}));
			}
		}

		public static void volumeBar_MouseUp (object sender, MouseEventArgs e)
		{
			if (PlayerControlButton.plCtrlBtnState == string.Empty)
				volumeMouseUpScenario();
		}

		//BACKGROUND WORKERS:

		public static void volumeBgWorker_DoWork (object sender, DoWorkEventArgs e)
		{
			// don't run anything related to UI, do all UI work from volumeBgWorker_UpdateUI
			
			args = e.Argument as object[];
			
			// No UI access happens here. Codes: 1 = drag update, 2 = muted, 3 = unmuted, 4 =
			// unmute with nothing to restore, 5 = place button at newButtonPos, 6 = keyboard or
			// scroll step.
			if (args[0] as String == "buttonMouseDown") { // -> results from volumeButton_MouseDown(sender, e)
				// Only passes the press to BarMovement; nothing is reported.
				BarMovement.buttonMouseDown ("volume", args[1], args[2] as MouseEventArgs);
			}
			else if (args[0] as String == "buttonMouseMove") { // -> results from volumeButton_MouseMove(sender, e)
				BarMovement.buttonMouseMove ("volume", args[1], args[2] as MouseEventArgs);

				// Order matters: calcNewVolumeButtonPos reads the coordinate BarMovement just set,
				// then value and label X follow; with a bottom of 50 a coordinate of 25 gives
				// value 50 and offset +16.
				volumeValueLabelPosX = calcNewVolumeValueLabelPosX (volumeValue = volumePosToValue (volumeButtonPos = calcNewVolumeButtonPos()));
				setVolume (volumeButtonPos);
			
				volumeBgWorker.ReportProgress (1);
			}
			else if (args[0] as String == "barMouseDown") { // -> results from volumeBar_MouseDown(sender, e)
				BarMovement.barMouseDown ("volume", args[1], args[2] as MouseEventArgs);

				volumeValueLabelPosX = calcNewVolumeValueLabelPosX (volumeValue = volumePosToValue (volumeButtonPos = calcNewVolumeButtonPos()));
				setVolume (volumeButtonPos);

				volumeBgWorker.ReportProgress (1);
			}
			else if (args[0] as String == "barMouseMove") { // -> results from volumeBar_MouseMove(sender, e)
				BarMovement.barMouseMove ("volume", args[1], args[2] as MouseEventArgs);
				volumeValueLabelPosX = calcNewVolumeValueLabelPosX (volumeValue = volumePosToValue (volumeButtonPos = calcNewVolumeButtonPos()));
				setVolume (volumeButtonPos);
				volumeBgWorker.ReportProgress (1);
			}		
			else if (args[0] as String == "muteOn") {
				// The current position is saved before the button is sent to the bottom.
				Mute.prevVolumeButtonPos = volumeButtonPos;
				Mute.volumeChangeScenario (MainWindow.MW.volumePanel.Height - MainWindow.MW.volumeButton.Height);
				volumeBgWorker.ReportProgress (2);
			}
			else if (args[0] as String == "muteOff") {
				// Restores only a saved position and clears it afterwards; with none, only the
				// mute button is redrawn.
				if (Mute.prevVolumeButtonPos > -1) {
					Mute.volumeChangeScenario (Mute.prevVolumeButtonPos);
					Mute.prevVolumeButtonPos = -1;
					volumeBgWorker.ReportProgress (3);
				} else {
					volumeBgWorker.ReportProgress (4);
				}
			}
			else if (args[0] as String == "movingWithKeysOrScroll") {  // -> results from keyboard(*if on volume button*)
				// Up lowers the coordinate and raises the volume; KeyData includes modifiers, so
				// Shift+Up matches neither key and keeps -1.
				int step = -1; // either -1 (up) or 1 (down)
				
				// determine step direction:
				if ((args[1] as KeyEventArgs).KeyData == Keys.Up) {
					step = -1;
				} else if ((args[1] as KeyEventArgs).KeyData == Keys.Down) {
					step = 1;
				}

				// set barLength and buttonLength from 0 ... immediately (need to be knwon in order to make some calculations)
				BarMovement.barLength = MainWindow.MW.volumeBar.Height;
				BarMovement.buttonLength = MainWindow.MW.volumeButton.Height;

				// copy volumeButton.Location.Y to a variable for further calculations
				BarMovement.mutableButtonCoor = MainWindow.MW.volumeButton.Location.Y; // relative to bar
								
				// adjust values of volume and volumeButton's position 
				// (only if the button does not exceed either extremity of the bar)
				if (BarMovement.mutableButtonCoor + step >= 0 && BarMovement.mutableButtonCoor + step <= MainWindow.MW.volumePanel.Height - MainWindow.MW.volumeButton.Height) {
					// The position before the step is recorded as the pre-mute position, unless
					// the button is already at the bottom and temp_volumeButtonPos is -1.
					if (temp_volumeButtonPos == -1 && MainWindow.MW.volumeButton.Location.Y != MainWindow.MW.volumePanel.Height - MainWindow.MW.volumeButton.Height) {
						Mute.prevVolumeButtonPos = MainWindow.MW.volumeButton.Location.Y;
					} else if (temp_volumeButtonPos != -1) {
						Mute.prevVolumeButtonPos = temp_volumeButtonPos;
					}
					BarMovement.mutableButtonCoor += step; // increase/decrease button's coordinate
					
					// update value of volumeButtonPos, volumeValue, labelPosX, etc			
					volumeValueLabelPosX = calcNewVolumeValueLabelPosX (volumeValue = volumePosToValue (volumeButtonPos = calcNewVolumeButtonPos()));
					setVolume (volumeButtonPos);

					// call method to update the output
					volumeBgWorker.ReportProgress (6);
				}
			}
		}

		public static void volumeBgWorker_UpdateUI (object sender, ProgressChangedEventArgs e)
		{		
			switch (e.ProgressPercentage) {
				case 1:
					// fixedButtonCoor keeps the button on its column while the mutable coordinate
					// moves it along the bar.
					updateVolumeButton (
						BarMovement.fixedButtonCoor,
						BarMovement.mutableButtonCoor);
					updateVolumeValueLabel (volumeValueLabelPosX, volumeValue);
					// The mute button is redrawn only when reaching or leaving the bottom changes
					// the stored state.
					if (Program.settings[3] != buttonAtBottom)
						updateMuteButton (buttonAtBottom);
					break;
				case 2:
					updateVolumeValueLabel (volumeValueLabelPosX, volumeValue);
					// The status text is redrawn with the button only when it shows
					// statusBarText[11]; the muted state is then saved.
					PlayerControlButton.updatePlayerCtrlButton (
						MainWindow.MW.statusBarLabel.Text == PlayerControlButton.statusBarText[11] ? "button + label" : "button",
						"mute", Convert.ToInt16 (Program.settings[3] = true));
					Program.writeSettingsToFile ();
					break;
				case 3:
					updateVolumeValueLabel (volumeValueLabelPosX, volumeValue);
					PlayerControlButton.updatePlayerCtrlButton (
						MainWindow.MW.statusBarLabel.Text == PlayerControlButton.statusBarText[10] ? "button + label" : "button",
						"mute", Convert.ToInt16 (Program.settings[3] = false));
					Program.writeSettingsToFile ();
					break;
				// Nothing to restore: only the mute button is reset and no settings are written.
				case 4:
					PlayerControlButton.updatePlayerCtrlButton (
						MainWindow.MW.statusBarLabel.Text == PlayerControlButton.statusBarText[10] ? "button + label" : "button",
						"mute", Convert.ToInt16 (Program.settings[3] = false));
					break;
				// Moves the button only; the value label and the sound volume are left as they
				// are.
				case 5:
					updateVolumeButton (
						BarMovement.fixedButtonCoor, newButtonPos);
					break;
				case 6:
					updateVolumeButton (
						BarMovement.fixedButtonCoor,
						BarMovement.mutableButtonCoor);
					updateVolumeValueLabel (volumeValueLabelPosX, volumeValue);
					if (Program.settings[3] != buttonAtBottom)
						updateMuteButton (buttonAtBottom);
					// Ends a keyboard step like a mouse release: the settings are saved, and the
					// pre-mute position recorded before the step is dropped unless the step
					// reached the bottom.
					volumeMouseUpScenario(BarMovement.mutableButtonCoor);
					break;
			}
		}
	}
}
