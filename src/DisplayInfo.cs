/*
 * Keeps the main window's song title and time labels in step with playback. A background loop
 * polls the track's play position every 25 ms while command is "run", formats it as hh:mm:ss and
 * reports it through the worker's progress event, whose handler sets the label; on "leave" it
 * returns, first reporting code 2 to clear both labels if playback was stopped for good.
 * resetTimeDisplay holds a starting text for 750 ms, and the TextChanged handler puts it back if
 * anything overwrites it in that time. Clicking the time label switches between elapsed and
 * remaining time and saves the choice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

//background worker tasks in the module: timeWorker_DoWork and timeWorker_UpdateUI

namespace evdelix
{
	static class DisplayInfo
	{
		/// <summary>
		/// Pause in milliseconds between two passes of the polling loop.
		/// </summary>
		private static readonly int delay = 25;
		/// <summary>
		/// How long after resetTimeDisplay the label is held at frozenTime.
		/// </summary>
		private static int freezeTimeFor = 750; // ms
		public static BackgroundWorker timeWorker = new BackgroundWorker { WorkerReportsProgress = true };
		public static object[] args = null;
		private static string newTime = String.Empty;
		/// <summary>
		/// Restarted by resetTimeDisplay; while it runs and stays under freezeTimeFor,
		/// timeDisplay_TextChanged restores frozenTime.
		/// </summary>
		public static Stopwatch resetTimeStopWatch = new Stopwatch();
		public static String frozenTime = null;

		/// <summary>
		/// "run" makes the worker poll, "leave" makes it return; any other value only makes it
		/// sleep and loop.
		/// </summary>
		public static String command = "leave";
		/// <summary>
		/// False shows elapsed time, true shows remaining time; mirrored in Program.settings[5].
		/// </summary>
		public static bool timeDesc = false;


		//FUNCTIONS:

		public static String getSongTitle ()
		{
			StringBuilder songTitle = new StringBuilder(Playlist.SONGS.ElementAt (Player.currentlyPlaying).title);

			bool haveToBeShortened = false;
			// Drops one character at a time until the text, measured in the label's font, is no
			// wider than sliderPanel.
			while (TextRenderer.MeasureText (songTitle.ToString(), MainWindow.MW.songLabel.Font).Width > MainWindow.MW.sliderPanel.Width) {
				songTitle = songTitle.Remove (songTitle.Length - 1, 1);
				haveToBeShortened = true;
			}
			if (haveToBeShortened && songTitle.Length >= 4) {
				// Replaces the last four characters with " ...". With fewer than four characters
				// left, they are shown as they are.
				songTitle[songTitle.Length - 4] = ' ';
				// Example: "Long Song Name" cut to "Long Song Na" (12 characters) becomes "Long
				// Son ...", the same length as the cut text.
				for (int i = songTitle.Length - 3; i < songTitle.Length; i++) {
					songTitle[i] = '.';
				}
			}
			return songTitle.ToString();
		}


		public static void updateSongTitle (String labelText)
		{
			// The window caption always gets the full title, while the tray and label get the text
			// passed in.
			MainWindow.MW.Text = Playlist.SONGS[Player.currentlyPlaying].title;
			MainWindow.MW.systemTray.Text = labelText;
			MainWindow.MW.songLabel.Hide ();
			MainWindow.MW.songLabel.Text = labelText;
			MainWindow.MW.songLabel.Show ();
		}

		public static void hideSongDisplay ()
		{
			MainWindow.MW.songLabel.Hide ();
			MainWindow.MW.songLabel.Text = "";
		}

		public static String getUpdatedTime (double ms, bool timeDesc)
		{
			Func<String, String> padToTwoDigits = delegate(String timeUnit) {
				if (timeUnit.Length == 1)
					timeUnit = "0" + timeUnit;
				return timeUnit;                
			};


			String[] timeUnits = null;

			TimeSpan time = new TimeSpan();
			String resTimeString = String.Empty;
			if (!timeDesc) {
				time = TimeSpan.FromMilliseconds (ms);
			} else if (timeDesc) {
				// Both length and position are cut to whole seconds before subtracting: length
				// 215,700 ms and position 62,400 ms give 215,000 - 62,000 = 153,000 ms, shown as
				// "00:02:33". A position past the length gives a negative span.
				time = TimeSpan.FromMilliseconds (((int)(Player.currentSongLength / 1000) * 1000 - (int)(ms / 1000.0) * 1000));	
			}
			if (time.Days == 0) {
				timeUnits = new String[]{time.Hours.ToString(), time.Minutes.ToString(), time.Seconds.ToString()};
			} else if (time.Days > 0) {
				timeUnits = new String[]{time.Days.ToString(), time.Hours.ToString(), time.Minutes.ToString(), time.Seconds.ToString()};
			}

			// Joins the units as "hh:mm:ss:" and the trailing colon is removed below; 3,725,000 ms
			// gives "01:02:05". A negative span of two seconds gives "00:00:-2", since "-2"
			// already has two characters.
			for (int i = 0; i < timeUnits.Length; i++) {
				resTimeString += padToTwoDigits (timeUnits[i]) + ":";
			}

			return resTimeString.Remove (resTimeString.Length - 1);
		}

		public static void resetTimeDisplay ()
		{
			if (!timeDesc)
				MainWindow.MW.timeDisplay.Text = frozenTime = "00:00:00";
			else
				MainWindow.MW.timeDisplay.Text = frozenTime = MainBgWorker.songTotalTime;
			// Restarting here opens the freeze window in which TextChanged forces frozenTime back
			// onto the label.
			resetTimeStopWatch.Restart ();
			MainWindow.MW.timeDisplay.Show ();
		}

		public static void hideTimeDisplay ()
		{
			MainWindow.MW.timeDisplay.Hide ();
			MainWindow.MW.timeDisplay.Text = "";
		}

		//OUPUT CONTROLLERS:
		
		public static void timeDisplay_TextChanged(object sender, EventArgs  e)
		{
			if (resetTimeStopWatch.IsRunning) {
				if (resetTimeStopWatch.ElapsedMilliseconds < freezeTimeFor) {
					// Setting Text here raises TextChanged again, but the text then equals
					// frozenTime, so the nesting ends after one step.
					if (MainWindow.MW.timeDisplay.Text != frozenTime) {
						MainWindow.MW.timeDisplay.Text = frozenTime;
						MainWindow.MW.timeDisplay.Refresh ();
					}
				} else {
					// Once the window has passed, later changes go through untouched.
					resetTimeStopWatch.Stop ();
				}
			}
		}

		//INPUT_CONTOLLERS:
		public static void timeDisplay_MouseDown (object sender, MouseEventArgs e)
		{
			// Acts only on a left click while no player control button is active and the UI is not
			// blocked; the new mode shows on the next worker update.
			if (e.Button == MouseButtons.Left && PlayerControlButton.plCtrlBtnState == string.Empty
			    && !MainWindow.UI_Blocked) {
				Program.settings[5] = timeDesc = !timeDesc;
				Program.writeSettingsToFile ();
			}
		}

		//BACKGROUND WORKERS:

		public static void timeWorker_DoWork (object sender, DoWorkEventArgs e)
		{
			Console.WriteLine("timeWorker entered the loop");

			while (true) {    
				if (command ==  "run") {
					try {
						// A position of 0 counts as not playing, and the label is left as it is.
						if (Player.track.PlayPosition != 0) { // if song is playing										
							newTime = DisplayInfo.getUpdatedTime (Player.track.PlayPosition, timeDesc);

							// command is checked again because it can change while the time is
							// worked out; no report is made when the label already shows the text.
							if (command == "run" && newTime != MainWindow.MW.timeDisplay.Text) {
								// Negative seconds become "00": "00:00:-2" loses its last two
								// characters and gets "00", giving "00:00:00".
								if (newTime.Contains ("-")) {
									newTime = newTime.Remove (newTime.Length - 2);
									newTime = newTime.Insert (newTime.Length, "00");
								}
								// Both strings are parsed as times of day, so in elapsed mode the
								// shown time never goes past the song's displayed total.
								if (Convert.ToDateTime (newTime) > Convert.ToDateTime (Player.currentSongDisplayTotalTime) && !timeDesc) {
									newTime = Player.currentSongDisplayTotalTime;
								}
								timeWorker.ReportProgress (1, newTime);
							}
						}
					} catch {
						// Any exception in a pass is written to the console and the loop carries
						// on.
						Console.WriteLine("timeWorker exception: track = null");
					}
				} else if (command == "leave") {
					// The clear-labels report is sent once, and the flag is reset before the loop
					// returns.
					if (Player.stoppingForGood) {
						timeWorker.ReportProgress (2);
						Player.stoppingForGood = false;
					}
					Console.WriteLine ("timeWorker left the loop");
					return;
				}
				Thread.Sleep (delay);
			}
		}

		public static void timeWorker_UpdateUI (object sender, ProgressChangedEventArgs e)
		{
			switch (e.ProgressPercentage) {
				case 1:
					// The hide, set and show sequence repaints the label in one step. The text is the
					// one reported, as the worker may already be working out the next.
					MainWindow.MW.timeDisplay.Hide ();
					MainWindow.MW.timeDisplay.Text = (String)e.UserState;
					MainWindow.MW.timeDisplay.Show ();
					break;

				case 2:
					hideTimeDisplay ();
					hideSongDisplay ();
					break;
			}
					
		}
	}
}
