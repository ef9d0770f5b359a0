/*
 * Small fixed dialog for editing the artist and title of the song in the playlist's current row.
 * One shared instance, TE, is used by all the static methods, so it must be assigned before they
 * are called. openTagEditWin fills the two boxes, centres the dialog over the playlist panel and
 * shows it modally. Releasing the save button or pressing Enter disables the dialog and starts the
 * playlist worker with "updateTag"; releasing cancel or pressing Escape closes the dialog and
 * resets its text and colours for the next use.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace evdelix
{
	public class TagEditWindow : Form
	{
		/// <summary>
		/// Limits typing in both boxes; text set from code, as in openTagEditWin, is not cut by
		/// MaxLength.
		/// </summary>
		private static int textBoxesMaxLength = 30;
		/// <summary>
		/// Null until assigned.
		/// </summary>
		public static TagEditWindow TE = null;
		public TagEditButton saveButton;
		public TagEditButton cancelButton;
		private System.ComponentModel.IContainer components;
		public TextBox edit_artist;
		public TextBox edit_title;

		public TagEditWindow ()
		{
			// Must run first, as it creates the two text boxes that the event and MaxLength lines
			// below use.
			InitializeComponent ();
			this.saveButton = new TagEditButton ("saveButton");
			this.cancelButton = new TagEditButton ("cancelButton");
			Controls.Add (this.saveButton);
			Controls.Add (this.cancelButton);

			DoubleBuffered = true;
			// Paints through a double buffer so the dialog does not flicker when it redraws.
			this.SetStyle (ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			this.SetStyle (ControlStyles.Selectable,
				false); //keeps clicking on form behind you from stealing focus and bringing you behind it.
			UpdateStyles ();

			// Saving and cancelling happen on MouseUp; MouseDown only changes the button colours.
			this.saveButton.MouseDown += new MouseEventHandler (SaveButton_MouseDown);
			this.cancelButton.MouseDown += new MouseEventHandler (CancelButton_MouseDown);
			this.saveButton.MouseUp += new MouseEventHandler (SaveButton_MouseUp);
			this.cancelButton.MouseUp += new MouseEventHandler (CancelButton_MouseUp);
			this.edit_artist.KeyDown += new KeyEventHandler (TextBoxes_KeyDown);
			this.edit_artist.KeyUp += new KeyEventHandler (TextBoxes_KeyUp);
			this.edit_title.KeyDown += new KeyEventHandler (TextBoxes_KeyDown);
			this.edit_title.KeyUp += new KeyEventHandler (TextBoxes_KeyUp);

			this.saveButton.BackColor = MainWindow.lightBlue;
			this.saveButton.FlatAppearance.MouseDownBackColor = Playlist.playlistBackColor;
			this.cancelButton.BackColor = MainWindow.lightBlue;
			this.cancelButton.FlatAppearance.MouseDownBackColor = Playlist.playlistBackColor;
			this.edit_artist.MaxLength = TagEditWindow.textBoxesMaxLength;
			this.edit_title.MaxLength = TagEditWindow.textBoxesMaxLength;
		}

		public static void openTagEditWin ()
		{
			// Does nothing when no rows are selected.
			if (Playlist.mySelectedRows.Count > 0) {
				// The song index is read from the first cell of the current row, not from the
				// selection list; Convert.ToInt16 throws OverflowException for values above 32767.
				int index = Convert.ToInt16 (Playlist.playList.CurrentRow.Cells [0].Value);
				TagEditWindow.TE.edit_artist.Text = Playlist.SONGS [index].performers;
				// SelectAll followed by Select gives the artist box focus with its text
				// highlighted, so typing replaces it.
				TagEditWindow.TE.edit_artist.SelectAll ();
				TagEditWindow.TE.edit_artist.Select ();
				TagEditWindow.TE.edit_title.Text = Playlist.SONGS [index].songtitle;
				// Centres the dialog on the panel: panel at screen (100, 200) sized 400x300 and a
				// 210x120 dialog give (100 + 200 - 105, 200 + 150 - 60) = (195, 290).
				Point location = MainWindow.MW.backPlayListPanel.PointToScreen (new Point (0, 0));
				TagEditWindow.TE.Location = new System.Drawing.Point (
					location.X + MainWindow.MW.backPlayListPanel.Width / 2 - TagEditWindow.TE.Width / 2,
					location.Y + MainWindow.MW.backPlayListPanel.Height / 2 - TagEditWindow.TE.Height / 2);
				// Blocks until the dialog closes, with the main window as its owner.
				TagEditWindow.TE.ShowDialog (MainWindow.MW);
			}
		}

		public static void closeTagEditWin ()
		{
			// A form shown with ShowDialog is hidden, not disposed, by Close, so the same instance
			// can be opened again.
			TagEditWindow.TE.Close ();
			TagEditWindow.TE.edit_artist.Text = string.Empty;
			TagEditWindow.TE.edit_title.Text = string.Empty;
			// MouseOverBackColor is reset as well because the mouse-down handlers changed it.
			TagEditWindow.TE.saveButton.BackColor = MainWindow.lightBlue;
			TagEditWindow.TE.saveButton.FlatAppearance.MouseOverBackColor = Color.White;
			TagEditWindow.TE.cancelButton.BackColor = MainWindow.lightBlue;
			TagEditWindow.TE.cancelButton.FlatAppearance.MouseOverBackColor = Color.White;
		}

		/// <summary>
		/// Does not close the dialog itself: it shows "Wait ...", disables all four controls, marks
		/// the search window for refreshing and starts the playlist worker with "updateTag".
		/// </summary>
		private static void saveAndCloseEditWin ()
		{
			MainWindow.MW.statusBarLabel.Text = "Wait ...";
			TagEditWindow.TE.UseWaitCursor = true;
			SearchWindow.mustRefresh = true;
			TagEditWindow.TE.edit_artist.Enabled = false;
			TagEditWindow.TE.edit_title.Enabled = false;
			TagEditWindow.TE.saveButton.Enabled = false;
			TagEditWindow.TE.cancelButton.Enabled = false;
			Playlist.playlistBgWkr.RunWorkerAsync (new object[]{"updateTag"});
		}

		private static void SaveButton_MouseDown (object sender, MouseEventArgs e)
		{
			// Both colours change so the pressed look stays while the pointer is over the button.
			TagEditWindow.TE.saveButton.FlatAppearance.MouseOverBackColor = Playlist.playlistBackColor;
			TagEditWindow.TE.saveButton.BackColor = Playlist.playlistBackColor;
		}

		private static void CancelButton_MouseDown (object sender, MouseEventArgs e)
		{
			TagEditWindow.TE.cancelButton.FlatAppearance.MouseOverBackColor = Playlist.playlistBackColor;
			TagEditWindow.TE.cancelButton.BackColor = Playlist.playlistBackColor;
		}

		/// <summary>
		/// Any mouse button released on it saves, as no button is checked here.
		/// </summary>
		private static void SaveButton_MouseUp (object sender, MouseEventArgs e)
		{
			saveAndCloseEditWin ();
		}

		private static void CancelButton_MouseUp (object sender, MouseEventArgs e)
		{
			closeTagEditWin ();
		}

		public void TextBoxes_KeyDown (object sender, KeyEventArgs e)
		{
			// Sets mouse capture on the dialog while a key is held in either box; KeyUp releases
			// it.
			this.Capture = true;
		}

		public void TextBoxes_KeyUp (object sender, KeyEventArgs e)
		{
			this.Capture = false;
		}

		protected override bool ProcessCmdKey (ref Message msg, Keys key)
		{
			// Runs before the focused box gets the key, so Enter and Escape work from either box;
			// true marks the key as handled. Combinations such as Shift+Enter do not equal
			// Keys.Return and go to the base method.
			if (key == Keys.Return) {
				saveAndCloseEditWin ();
				return true;
			}

			else if (key == Keys.Escape) {
				closeTagEditWin ();
				return true;
			}
			return base.ProcessCmdKey (ref msg, key);
		}


		protected override void Dispose (bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose ();
			}
			base.Dispose (disposing);
		}

		/// <summary>
		/// Stacks the two 191x22 boxes at y 6 and 34 in a 204x97 client area; the buttons are added
		/// by the constructor.
		/// </summary>
		private void InitializeComponent ()
		{
			this.edit_artist = new System.Windows.Forms.TextBox ();
			this.edit_title = new System.Windows.Forms.TextBox ();
			this.SuspendLayout ();
			// 
			// edit_artist
			// 
			this.edit_artist.Location = new System.Drawing.Point (6, 6);
			this.edit_artist.Margin = new System.Windows.Forms.Padding (0);
			this.edit_artist.Name = "edit_artist";
			this.edit_artist.Size = new System.Drawing.Size (191, 22);
			this.edit_artist.TabIndex = 0;
			this.edit_artist.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// edit_title
			// 
			this.edit_title.Location = new System.Drawing.Point (6, 34);
			this.edit_title.Margin = new System.Windows.Forms.Padding (0);
			this.edit_title.Name = "edit_title";
			this.edit_title.Size = new System.Drawing.Size (191, 22);
			this.edit_title.TabIndex = 1;
			this.edit_title.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;

			// TagEditWindow
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF (7F, 14F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size (204, 97);
			// With no control box and a fixed border the dialog cannot be resized or closed from
			// its frame, leaving the buttons and Escape.
			this.ControlBox = false;
			this.Controls.Add (this.edit_title);
			this.Controls.Add (this.edit_artist);
			this.Font = new System.Drawing.Font ("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.ForeColor = System.Drawing.Color.Black;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Name = "TagEdit";
			this.ShowInTaskbar = false;
			this.DoubleBuffered = true;
			// Manual placement makes the location set in openTagEditWin take effect.
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.ResumeLayout (false);
			this.PerformLayout ();
		}
	}

}
