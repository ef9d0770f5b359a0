/*
 * Builds the playlist grid's right-click menu, greys out entries that cannot apply to the current
 * selection, and turns each click into a playlist action. getPlMenuItemsToDisable produces display
 * positions, and the constructor disables the items at those positions. Both therefore depend on
 * the same mapping that findLabelIndex derives from labelsOrder. Clicks are matched by item text
 * against plMenuLabels; labelsOrder only decides where each label appears. Delete and the
 * move-to-top/bottom reorder go to the playlist's background worker through the main window's
 * BeginInvoke, and are skipped while that worker is busy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace evdelix {

   class PlMenu: ContextMenuStrip {
      /// <summary>
      /// Label texts indexed by meaning; PlMenu_Click compares item text with these entries by
      /// index, so changing a text or its slot changes which action a click runs.
      /// </summary>
      public static readonly string[] plMenuLabels = new string[] {"Move to top", "Move up", "Rename ...", "Delete", "Clear selection", "Move down", "Move to bottom",
         "Search ...", "Inverse selection", "Select all"};

      /// <summary>
      /// Display position p shows plMenuLabels[labelsOrder[p]], so the menu reads Move to top, Move
      /// up, Rename, Delete, Select all, Inverse selection, Clear selection, Search, Move down,
      /// Move to bottom.
      /// </summary>
      private static readonly List<int> labelsOrder = new List<int>() { 0, 1, 2, 3, 9, 8, 4, 7, 5, 6 };
      /// <summary>
      /// Set back to null whenever the menu closes.
      /// </summary>
      public static ContextMenuStrip plMenu = null;

      /// <summary>
      /// itemsToDisable holds display positions into Items, as returned by getPlMenuItemsToDisable,
      /// not indices into plMenuLabels.
      /// </summary>
      public PlMenu(List<int> itemsToDisable) {
         for (int i = 0; i < labelsOrder.Count; i++) this.Items.Add(plMenuLabels[labelsOrder[i]]);
         // The same menu instance is attached to every playlist column.
         foreach (DataGridViewColumn c in Playlist.playList.Columns) c.ContextMenuStrip = this;
         if (itemsToDisable.Count > 0) foreach (int i in itemsToDisable) this.Items[i].Enabled = false;
         foreach (ToolStripItem item in this.Items) item.Click += PlMenu_Click;
         this.Cursor = Cursors.Hand;
         this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
         this.UpdateStyles();
      }

      /// <summary>
      /// A selection holding both the first and last row disables all four move entries. With an
      /// empty playlist the last-row test looks for -1 and fails, but zero selected equals zero
      /// rows, so Select all is disabled.
      /// </summary>
      public static List<int> getPlMenuItemsToDisable(int rowIndex) {
         List<int> itemsToDisable = new List<int>();
         // Renaming is blocked on the row of the track now playing.
         if (rowIndex == Playlist.findRowIndex(Player.currentlyPlaying)) itemsToDisable.Add(findLabelIndex("Rename ..."));
         if (Playlist.mySelectedRows.Contains(0)) {
            itemsToDisable.Add(findLabelIndex("Move to top"));
            itemsToDisable.Add(findLabelIndex("Move up"));
         }
         if (Playlist.mySelectedRows.Contains(Playlist.playList.Rows.Count - 1)) {
            itemsToDisable.Add(findLabelIndex("Move down"));
            itemsToDisable.Add(findLabelIndex("Move to bottom"));
         }
         if (Playlist.mySelectedRows.Count == Playlist.playList.Rows.Count) {
            itemsToDisable.Add(findLabelIndex("Select all"));
         }
         return itemsToDisable;
      }

      /// <summary>
      /// Maps label text to its display position: "Move down" is label 5 and sits at labelsOrder
      /// position 8. Returns -1 when no label matches.
      /// </summary>
      private static int findLabelIndex(string labelText) {
         for (int i = 0; i < plMenuLabels.Length; i++) {
            if (plMenuLabels[i] == labelText) return labelsOrder.IndexOf(i);
         }
         return -1;
      }

      protected override void OnOpening(System.ComponentModel.CancelEventArgs e) {
         // No menu opens while a player control button is held by key or mouse.
         if (PlayerControlButton.plCtrlBtnState != String.Empty) {
            e.Cancel = true;
            return;
         }
         base.OnOpening(e);
      }

      protected override void OnClosing(ToolStripDropDownClosingEventArgs e) {
         plMenu = null;
         base.OnClosing(e);
      }

      private static void PlMenu_Click(object sender, EventArgs e) {
         ToolStripItem item = sender as ToolStripItem;

         // Move up

         if (item.Text == plMenuLabels[1]) {
            // Move up and down reuse the Ctrl+Up and Ctrl+Down keyboard path with a synthetic key
            // event.
            Playlist.ctrlDown_CtrlUp_Scenario(new KeyEventArgs(Keys.Up | Keys.Control));
            return;
         }

         // Move down

         if (item.Text == plMenuLabels[5]) {
            Playlist.ctrlDown_CtrlUp_Scenario(new KeyEventArgs(Keys.Down | Keys.Control));
            return;
         }

         // Tag edit

         if (item.Text == plMenuLabels[2]) {
            // Cell 0 of the current row holds a number passed to fileExists; if the file is
            // missing, a warning is shown instead of the editor.
            if (!MainBgWorker.fileExists(Convert.ToInt16(Playlist.playList.CurrentRow.Cells[0].Value))) {
               WarningWindow.showWarningWindow(Playlist.noEditMessage);
               return;
            }
            TagEditWindow.openTagEditWin();
            return;
         }

         // Delete

         if (item.Text == plMenuLabels[3]) {
            if (!Playlist.playlistBgWkr.IsBusy)
               MainWindow.MW.BeginInvoke((Action)(() => {
                  Playlist.playlistBgWkr.RunWorkerAsync(new object[] { "delete", sender, e });
               }));
            return;
         }

         // Inverse selection

         if (item.Text == plMenuLabels[8]) {
            // When every row is selected the inverse is empty, so the selection, the current cell
            // and the tracked list are all cleared.
            if (Playlist.mySelectedRows.Count == Playlist.playList.Rows.Count) {
               Playlist.playList.ClearSelection();
               Playlist.playList.CurrentCell = null;
               Playlist.mySelectedRows.Clear();
               return;
            }
            // The old selection is copied before it is cleared below, and the first visible row is
            // saved so the scroll position can be put back.
            List<int> oldIndices = new List<int>(Playlist.mySelectedRows);
            int fdsr = Playlist.playList.FirstDisplayedScrollingRowIndex;
            // Scanning from the bottom, the last unselected row becomes current; rows are frozen
            // while the current cell moves, and the saved scroll row is restored.
            for (int i = Playlist.playList.Rows.Count - 1; i >= 0; i--) {
               if (!Playlist.playList.Rows[i].Selected) {
                  foreach (DataGridViewRow row in Playlist.playList.Rows) row.Frozen = true;
                  Playlist.playList.CurrentCell = Playlist.playList.Rows[i].Cells[3];
                  foreach (DataGridViewRow row in Playlist.playList.Rows) row.Frozen = false;
                  Playlist.playList.FirstDisplayedScrollingRowIndex = fdsr;
                  break;
               }
            }
            Playlist.playList.ClearSelection();
            Playlist.mySelectedRows.Clear();
            // Selects exactly the rows missing from the copied old selection.
            for (int i = 0; i < Playlist.playList.Rows.Count; i++) {
               if(!oldIndices.Contains(i)) Playlist.playList.Rows[i].Selected = true;
            }
            Playlist.playList.FirstDisplayedScrollingRowIndex = fdsr;
            return;
         }

         // Clear selection

         if (item.Text == plMenuLabels[4]) {
            Playlist.leavePlayList(true);
            return;
         }

         // Move to top/bottom

         if (item.Text == plMenuLabels[0] || item.Text == plMenuLabels[6]) {
            if (!Playlist.playlistBgWkr.IsBusy) {
               Keys key = Keys.None;
               int index = -1;
               if (item.Text == plMenuLabels[6]) { // Move to bottom
                  key = Keys.Down;
                  index = Playlist.mySelectedRows.Max();
               } else if (item.Text == plMenuLabels[0]) { // Move to top
                  key = Keys.Up;
                  index = Playlist.mySelectedRows.Min();
               }
               // The selected row nearest the move direction is checked with canMoveFrom; the
               // target then becomes row 0 or the last row.
               if (Playlist.canMoveFrom(index, key)) {
                  if (key == Keys.Down) {
                     index = Playlist.playList.Rows.Count - 1;
                     // Scrolls so the last rows fill the view: with 20 rows and maxRowsVisible 8,
                     // the first displayed row becomes 12.
                     Playlist.fdsr = Playlist.playList.Rows.Count - Playlist.maxRowsVisible;
                     Playlist.rowGrabbed = Playlist.mySelectedRows.Max();
                  } else if (key == Keys.Up) {
                     index = 0;
                     Playlist.fdsr = 0;
                     Playlist.rowGrabbed = Playlist.mySelectedRows.Min();
                  }
                  MainWindow.MW.BeginInvoke((Action)(() => {
                     // The worker receives the target as a cell event at column 3 of the target
                     // row.
                     Playlist.playlistBgWkr.RunWorkerAsync(new object[] { "reorder", new DataGridViewCellEventArgs(3, index), "!fixOffset" });
                  }));
               }
            }
            return;
         }

         // Search

         if (item.Text == plMenuLabels[7]) {
            // The UI is marked blocked before the search window opens, which also stops player
            // control keys in PlayerControlButton_KeyDown.
            MainWindow.UI_Blocked = true;
            SearchWindow.showSearchWin();
            return;
         }

         // Select all

         if (item.Text == plMenuLabels[9]) {
            Playlist.selectAllRows();
            return;
         }
      }
   }
}
