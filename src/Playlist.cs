/*
 * Shows the song list as a grid whose hidden first column holds each row's index into the static
 * SONGS list, so rows can be sorted, dragged or deleted while SONGS keeps its own order. Key and
 * mouse handlers pick an operation and start it on the shared playlistBgWkr with an object array
 * that names it. DoWork computes targets into static fields (offset, fdsr, newCurrentRow,
 * movedRows), and the ReportProgress codes 1 to 7 tell playlistBgWkr_UpdateUI what to apply to the
 * grid. mySelectedRows mirrors the selection through RowStateChanged except while rowGrabbed marks
 * a grabbed row, and the current row's index is usually moved to its end. The static methods reach
 * the grid only through the static playList field, so it must point at the instance before they
 * run, and several overrides look up private Mono DataGridView members by reflection, keeping the
 * base behaviour when nothing is found.
 */
namespace evdelix
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// The grid paints itself with double buffering and has no scroll bars of its own; paging is
    /// done by setting FirstDisplayedScrollingRowIndex from the key, wheel and drag code, and the
    /// external PlScroll control is kept in step from the Scroll event.
    /// </summary>
    class Playlist : DataGridView
    {
        ///////////////////////////////////////////////////////// FIELDS AND PROPERTIES
        //////////////////////////////////////////////////////////// CONSTANTS
        //////////////////////////////////////// FIELDS
        public static readonly Color playlistBackColor = Color.FromArgb(68, 66, 67);
        /// <summary>
        /// Given to a row's ForeColor and SelectionForeColor by updatePlaybackRow("show"), so the
        /// row stays marked while it is selected as well.
        /// </summary>
        public static readonly Color songPlayingTextColor = Color.FromArgb(255, 255, 50);
        /// <summary>
        /// Rows per page. With the 20-pixel RowTemplate height set in the constructor, 19 rows take
        /// 380 pixels, which equals maxPlayListHeight. A page runs from the first shown row to the
        /// first shown row + 18.
        /// </summary>
        public static readonly int maxRowsVisible = 19;
        public static readonly int maxSongsInPlaylist = 9999;
        /// <summary>
        /// Rows moved by one wheel notch in playList_MouseWheel, whatever the size of the wheel
        /// delta.
        /// </summary>
        static readonly int rowsMovedOnMouseWheel = 5;
        /// <summary>
        /// Grid width without the external scroll bar; set in the constructor and restored in
        /// progress case 5 once the rows fit on one page again.
        /// </summary>
        public static readonly int playlistNoScrollWidth = 393;
        /// <summary>
        /// Height that the external scroll button is reset to in progress case 5 when the scroll
        /// bar is hidden.
        /// </summary>
        public static readonly int maxScrollButtonHeight = 419;
        /// <summary>
        /// Cap on the grid height: calcNewPlaylistHeight and the delete path never make the grid
        /// taller than this.
        /// </summary>
        public static readonly int maxPlayListHeight = 380;
        //////////////////////////////////////// PROPERTIES
        public static Playlist playList = null;
        /// <summary>
        /// Column order is fixed by Columns.AddRange in the constructor, and the code addresses
        /// cells by position: 0 index, 1 leftMargin, 2 no, 3 song, 4 length, 5 rightMargin. This
        /// hidden column holds the song's position in SONGS and is read back with Convert.ToInt16,
        /// which is wide enough for the 9999-song limit.
        /// </summary>
        public static DataGridViewTextBoxColumn index = new DataGridViewTextBoxColumn();
        public static DataGridViewTextBoxColumn leftMargin = new DataGridViewTextBoxColumn();
        /// <summary>
        /// Shows the 1-based row number with a trailing dot; fixNoColumn rewrites it after rows are
        /// moved or deleted, because those numbers follow the row position and not the song.
        /// </summary>
        public static DataGridViewTextBoxColumn no = new DataGridViewTextBoxColumn();
        /// <summary>
        /// The title column; column 3 is the one every CurrentCell assignment and
        /// GetCellDisplayRectangle call uses, and it is the only column that fills the spare width.
        /// </summary>
        public static DataGridViewTextBoxColumn song = new DataGridViewTextBoxColumn();
        public static DataGridViewTextBoxColumn length = new DataGridViewTextBoxColumn();
        public static DataGridViewTextBoxColumn rightMargin = new DataGridViewTextBoxColumn();
        public static DataGridViewCellStyle columnHeadersCellStyle = new DataGridViewCellStyle();
        public static DataGridViewCellStyle playlistCellStyle = new DataGridViewCellStyle();
        public static DataGridViewCellStyle rowHeadersCellStyle = new DataGridViewCellStyle();
        public static DataGridViewCellStyle rowsCellStyle = new DataGridViewCellStyle();
        public static DataGridViewCellStyle indexCellStyle = new DataGridViewCellStyle();
        public static DataGridViewCellStyle noCellStyle = new DataGridViewCellStyle();
        public static DataGridViewCellStyle songCellStyle = new DataGridViewCellStyle();
        public static DataGridViewCellStyle lengthCellStyle = new DataGridViewCellStyle();
        /// <summary>
        /// The one worker for every playlist operation. The code checks IsBusy before each
        /// RunWorkerAsync call, since a BackgroundWorker refuses a second start while running.
        /// WorkerReportsProgress must stay true, because every result reaches the grid through
        /// ReportProgress.
        /// </summary>
        public static BackgroundWorker playlistBgWkr = new BackgroundWorker { WorkerReportsProgress = true };
        /// <summary>
        /// Last argument array given to the worker: [0] is the operation name, [1] the sender or
        /// the DataGridViewCellEventArgs of the destination cell, and [2] the KeyEventArgs or the
        /// string "fixOffset".
        /// </summary>
        static object[] args = null;
        /// <summary>
        /// Row objects taken out for a reorder. movedRows[j] is the row that was at
        /// movedRowIndices[j], so progress case 4 can remove them and insert the same objects, with
        /// their styles, at the shifted positions.
        /// </summary>
        static List<DataGridViewRow> movedRows = new List<DataGridViewRow>();
        static List<int> movedRowIndices = new List<int>();
        /// <summary>
        /// First shown row computed in DoWork and applied on the UI side in progress cases 1, 3 and
        /// 4.
        /// </summary>
        public static int fdsr = -1;
        /// <summary>
        /// Signed row shift: +1 or -1 for a plain arrow (0 for other keys), destination minus
        /// rowGrabbed for a reorder. Progress case 4, the completion handler and OnCellMouseEnter
        /// read it after DoWork has set it.
        /// </summary>
        static int offset = 0;
        /// <summary>
        /// Row that becomes current after "upOrDownFirstLast" (progress case 2) or "reorder" (case
        /// 4).
        /// </summary>
        static int newCurrentRow = -1;
        /// <summary>
        /// Height computed by PlScroll during a delete and applied in progress case 5.
        /// </summary>
        static int scrollButtonHeight = -1;
        /// <summary>
        /// Songs in their own order, which is not row order: rows refer to entries through the
        /// hidden index column, so sorting or dragging rows leaves this list untouched, while a
        /// delete compacts it and renumbers that column.
        /// </summary>
        public static List<Song> SONGS = new List<Song>();
        /// <summary>
        /// Row indices of the selection, kept by playList_RowStateChanged. Several paths remove and
        /// re-add the current row's index so that it sits last, and the Ctrl-click branch of
        /// OnCellMouseDown takes Last() as the row to make current.
        /// </summary>
        public static List<int> mySelectedRows = new List<int>();
        /// <summary>
        /// Built once from maxSongsInPlaylist, so changing the limit changes the message text too.
        /// </summary>
        public static string limitMessage = "The playlist limit is " + maxSongsInPlaylist.ToString() + " songs !";
        public static string noFileMessage = "Not able to play. The file is gone !";
        public static string noEditMessage = "Not able to edit. The file is gone !";
        public static string nothingAdded = "No files have been added :(";
        /// <summary>
        /// Allows wheel scrolling; set on mouse enter only when there are more rows than one page,
        /// cleared on mouse leave and while arrow or page keys are held.
        /// </summary>
        public static bool canScroll = false;
        /// <summary>
        /// -1 when no row is grabbed. A mouse press on an already selected row, or a Ctrl+arrow
        /// move, sets it. While it is not -1, RowStateChanged leaves mySelectedRows alone and
        /// OnCellMouseEnter turns mouse movement over other rows into reorders.
        /// </summary>
        public static int rowGrabbed = -1;
        /// <summary>
        /// Set by fixOffset when a left-button drag pushes the selection against a page edge; the
        /// completion handler then keeps stepping the drag by feeding a synthetic cell enter one
        /// row further.
        /// </summary>
        static bool autoScrolling = false;
        /// <summary>
        /// True from the start of a delete until progress case 5 has finished updating the UI.
        /// </summary>
        public static bool playlistBusy = false;
        /// <summary>
        /// Set on a cell press and cleared on mouse up; the wheel handler does nothing while it is
        /// set.
        /// </summary>
        public static bool plMousePressed = false;
        public static bool mouseOverPlaylist = false;
        /// <summary>
        /// Gives the elapsed milliseconds that animatePlaylist turns into pixels of movement.
        /// </summary>
        static Stopwatch plAnimSW = new Stopwatch();
        /// <summary>
        /// Reflection lookup of a private DataGridView field; a null result is how the overrides
        /// below tell that they are not running on Mono's DataGridView and keep the base behaviour.
        /// </summary>
        static readonly System.Reflection.FieldInfo monoFirstRow = typeof(DataGridView).GetField("first_row_index", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        /// <summary>
        /// Private handler of Mono's vertical scroll bar, called by the
        /// FirstDisplayedScrollingRowIndex setter to move Mono's own first shown row.
        /// </summary>
        static readonly System.Reflection.MethodInfo monoVScroll = typeof(DataGridView).GetMethod("OnVScrollBarScroll", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        /// <summary>
        /// Mono's DataGridView only stores FirstDisplayedScrollingRowIndex and shows its rows from
        /// a first row of its own, which only its vertical scroll bar moves; there this reads and
        /// moves that row. Elsewhere it is the base property.
        /// </summary>
        public new int FirstDisplayedScrollingRowIndex
        {
            // Reads Mono's private first row when the field exists, so every caller, including the
            // static methods through playList, sees the row actually shown.
            get { return monoFirstRow == null ? base.FirstDisplayedScrollingRowIndex : (int)monoFirstRow.GetValue(this); }
            set
            {
                base.FirstDisplayedScrollingRowIndex = value;
                // The scroll position is given in pixels, as rows times RowTemplate.Height: row 10
                // with 20-pixel rows is sent as 200.
                if (monoVScroll != null) monoVScroll.Invoke(this, new object[] { this, new ScrollEventArgs(ScrollEventType.ThumbPosition, value * RowTemplate.Height) });
            }
        }
        /// <summary>
        /// Mono's DataGridView handles a key after the KeyDown handlers even when one of them has
        /// taken it; a taken key is left alone here, as it is elsewhere.
        /// </summary>
        protected override bool ProcessDataGridViewKey(KeyEventArgs e)
        {
            return e.Handled || base.ProcessDataGridViewKey(e);
        }
        /// <summary>
        /// With monoSelectOnPress, looked up like the fields above; both stay null unless Mono's
        /// DataGridView has them, and OnMouseDown only records a press when the method was found.
        /// </summary>
        static readonly System.Reflection.FieldInfo monoSelectionMode = typeof(DataGridView).GetField("selectionMode", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        static readonly System.Reflection.MethodInfo monoSelectOnPress = typeof(DataGridView).GetMethod("DoSelectionOnMouseDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        /// <summary>
        /// Hit test of the mouse press in progress; non-null only during base.OnMouseDown on Mono,
        /// which is the window in which the overrides below change their behaviour.
        /// </summary>
        HitTestInfo monoPress = null;
        /// <summary>
        /// Mono's DataGridView makes a pressed cell current before OnCellMouseDown and selects
        /// after it, whether or not the base handler ran; .NET's does both in
        /// base.OnCellMouseDown, which OnCellMouseDown's branches rely on. There Mono does both
        /// in base.OnCellMouseDown too (its CellMouseDown event), and its own selection after
        /// OnCellClick finds no selection mode.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Saved because OnCellClick, during a Mono press, overwrites the private selectionMode
            // with an invalid value; restoring it after base.OnMouseDown returns the grid to
            // FullRowSelect.
            DataGridViewSelectionMode mode = SelectionMode;
            monoPress = monoSelectOnPress == null ? null : HitTest(e.X, e.Y);
            base.OnMouseDown(e);
            if (monoPress != null) monoSelectionMode.SetValue(this, mode);
            monoPress = null;
        }
        protected override bool SetCurrentCellAddressCore(int columnIndex, int rowIndex, bool setAnchorCellAddress, bool validateCurrentCell, bool throughMouseClick)
        {
            // During a Mono press, a mouse-driven change of the current cell is reported as done
            // without doing it, so the change happens only in monoCellMouseDown. Branches of
            // OnCellMouseDown that skip the base call therefore leave the current cell where it
            // was.
            return (monoPress != null && throughMouseClick) || base.SetCurrentCellAddressCore(columnIndex, rowIndex, setAnchorCellAddress, validateCurrentCell, throughMouseClick);
        }
        /// <summary>
        /// Handler of the CellMouseDown event, which base.OnCellMouseDown raises; it performs the
        /// deferred current-cell change and the press selection, using the hit test stored by
        /// OnMouseDown.
        /// </summary>
        void monoCellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (monoPress == null) return;
            // Calls the base method directly so the override above does not swallow this change as
            // well.
            base.SetCurrentCellAddressCore(e.ColumnIndex, e.RowIndex, false, true, true);
            monoSelectOnPress.Invoke(this, new object[] { monoPress });
        }
        protected override void OnCellClick(DataGridViewCellEventArgs e)
        {
            base.OnCellClick(e);
            // The value -1 is no DataGridViewSelectionMode, so Mono's selection step after the
            // click finds nothing to do; OnMouseDown puts the saved mode back afterwards.
            if (monoPress != null) monoSelectionMode.SetValue(this, (DataGridViewSelectionMode)(-1));
        }
        /// <summary>
        /// Mono's DataGridView pages and scrolls to a current row from the value of its hidden
        /// vertical scroll bar, which only its own scrolling moves; here the value follows the
        /// first shown row. After the MouseWheel handlers it scrolls on the wheel by that bar,
        /// where .NET's, with the bar off, leaves the wheel to them.
        /// </summary>
        protected override void OnScroll(ScrollEventArgs e)
        {
            // Keeps Mono's hidden scroll bar value equal to the first shown row in pixels, clamped
            // to its Maximum: first row 30 with 20-pixel rows gives 600 unless Maximum is smaller.
            if (monoFirstRow != null) VerticalScrollBar.Value = Math.Min(VerticalScrollBar.Maximum, FirstDisplayedScrollingRowIndex * RowTemplate.Height);
            base.OnScroll(e);
        }
        /// <summary>
        /// Mono's DataGridView keeps its first shown row when rows are removed, over empty rows
        /// at the bottom; .NET's shows as many rows as fit, as here.
        /// </summary>
        protected override void OnRowsRemoved(DataGridViewRowsRemovedEventArgs e)
        {
            // Worked case: 25 rows with row 10 first, remove 8 rows, leaving 17; Math.Max(0, 17 -
            // 19) is 0, so the grid scrolls to row 0 before the base handler runs.
            if (monoFirstRow != null && FirstDisplayedScrollingRowIndex > Math.Max(0, RowCount - maxRowsVisible))
                FirstDisplayedScrollingRowIndex = Math.Max(0, RowCount - maxRowsVisible);
            base.OnRowsRemoved(e);
        }
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // On Mono the wheel is handled here without calling the base method; elsewhere the
            // base raises the MouseWheel event, which reaches the same handler through the
            // subscription in the constructor.
            if (monoFirstRow == null) base.OnMouseWheel(e);
            else playList_MouseWheel(this, e);
        }
        //////////////////////////////////////// FUNCTIONS
        public Playlist()
        {
            // 
            // columnHeadersCellStyle
            // 
            columnHeadersCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            columnHeadersCellStyle.BackColor = System.Drawing.Color.Transparent;
            columnHeadersCellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            columnHeadersCellStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            columnHeadersCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            columnHeadersCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            columnHeadersCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // indexCellStyle
            // 
            indexCellStyle.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            // 
            // noCellStyle
            // 
            noCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            noCellStyle.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            // 
            // songCellStyle
            // 
            songCellStyle.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            // 
            // lengthCellStyle
            // 
            lengthCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            lengthCellStyle.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            // 
            // playlistCellStyle
            // 
            playlistCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            playlistCellStyle.BackColor = System.Drawing.Color.Transparent;
            playlistCellStyle.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            playlistCellStyle.ForeColor = System.Drawing.Color.Black;
            playlistCellStyle.SelectionBackColor = System.Drawing.Color.Black;
            playlistCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            playlistCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // rowHeadersCellStyle
            // 
            rowHeadersCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            rowHeadersCellStyle.BackColor = System.Drawing.SystemColors.Control;
            rowHeadersCellStyle.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            rowHeadersCellStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            rowHeadersCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            rowHeadersCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            rowHeadersCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // rowsCellStyle
            // 
            rowsCellStyle.ForeColor = System.Drawing.Color.White;
            rowsCellStyle.SelectionBackColor = System.Drawing.Color.Black;
            ////
            index.DefaultCellStyle = indexCellStyle;
            index.HeaderText = "Index";
            index.Name = "index";
            index.ReadOnly = true;
            index.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            index.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            index.Visible = false;
            index.Width = 25;
            ////
            leftMargin.HeaderText = "leftMargin";
            leftMargin.MinimumWidth = 20;
            leftMargin.Name = "leftMargin";
            leftMargin.ReadOnly = true;
            leftMargin.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            leftMargin.Width = 20;
            ////
            no.DefaultCellStyle = noCellStyle;
            no.FillWeight = 59.07619F;
            no.HeaderText = "No.";
            no.MinimumWidth = 35;
            no.Name = "no";
            no.ReadOnly = true;
            no.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            no.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            no.Width = 35;
            ////
            song.DefaultCellStyle = songCellStyle;
            // Only the song column fills the remaining width, so the other columns keep their
            // fixed widths.
            song.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            song.FillWeight = 3.340077F;
            song.HeaderText = "Song";
            song.MinimumWidth = 50;
            song.Name = "song";
            song.ReadOnly = true;
            song.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            ////
            length.DefaultCellStyle = lengthCellStyle;
            length.FillWeight = 36.24366F;
            length.HeaderText = "Length";
            length.MinimumWidth = 55;
            length.Name = "length";
            length.ReadOnly = true;
            length.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            length.Width = 55;
            ////
            rightMargin.HeaderText = "rightMargin";
            rightMargin.MinimumWidth = 25;
            rightMargin.Name = "rightMargin";
            rightMargin.ReadOnly = true;
            rightMargin.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            rightMargin.Width = 25;
            ////
            this.AllowUserToAddRows = false;
            this.AllowUserToDeleteRows = false;
            this.AllowUserToResizeColumns = false;
            this.AllowUserToResizeRows = false;
            this.BackgroundColor = playlistBackColor;
            this.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.ColumnHeadersDefaultCellStyle = columnHeadersCellStyle;
            this.ColumnHeadersHeight = 24;
            this.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.ColumnHeadersVisible = false;
            // This order is what the cell positions used throughout the class refer to; inserting
            // a column here shifts every Cells[n] access.
            this.Columns.AddRange(new
System.Windows.Forms.DataGridViewColumn[] {
index,
leftMargin,
no,
song,
length,
rightMargin});
            // Columns[3] is the song column; its header is hidden by ColumnHeadersVisible = false
            // but it still carries the sort glyph handled by setSortedStatusToNone.
            this.Columns[3].HeaderCell.Style.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.Cursor = System.Windows.Forms.Cursors.Hand;
            this.DefaultCellStyle = playlistCellStyle;
            this.DefaultCellStyle.BackColor = playlistBackColor;
            // F2 is taken in playList_KeyDown, where it opens the tag editor rather than a cell
            // editor.
            this.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnF2;
            this.Enabled = true;
            this.GridColor = Color.White;
            // The grid starts with no height and grows as rows are added, up to maxPlayListHeight.
            this.Height = 0;
            this.Location = new System.Drawing.Point(0, 20);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "playList";
            this.ReadOnly = true;
            this.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.RowHeadersDefaultCellStyle = rowHeadersCellStyle;
            this.RowHeadersVisible = false;
            this.RowHeadersWidth = 24;
            this.RowsDefaultCellStyle = rowsCellStyle;
            this.RowTemplate.DefaultCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.RowTemplate.Height = 20;
            this.RowTemplate.ReadOnly = true;
            // Scrolling is driven by code only, through FirstDisplayedScrollingRowIndex, the wheel
            // handler and PlScroll.
            this.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.ShowCellToolTips = false;
            this.Size = new System.Drawing.Size(playlistNoScrollWidth, 0);
            this.StandardTab = true;
            this.TabIndex = 0;
            this.TabStop = false;

            this.SetStyle(ControlStyles.UserPaint | ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            // Not selectable, so clicks do not move keyboard focus to it by themselves;
            // focusOnPlayList sets focus explicitly.
            this.SetStyle(ControlStyles.Selectable, false);
            this.UpdateStyles();
            this.MouseEnter += playList_EnablingScrolling;
            this.MouseLeave += playList_DisablingScrolling;
            this.CellDoubleClick += playList_CellDoubleClick;
            // On Mono this completes the press selection that SetCurrentCellAddressCore held back;
            // on .NET monoPress is null and it returns at once.
            this.CellMouseDown += monoCellMouseDown;
            this.Scroll += playList_Scroll;
            this.MouseWheel += playList_MouseWheel;
            this.KeyDown += playList_KeyDown;
            this.KeyUp += playList_KeyUp;
            this.RowStateChanged += playList_RowStateChanged;
            // The worker is static, so each constructed Playlist adds another set of these three
            // handlers to it.
            playlistBgWkr.DoWork += playlistBgWkr_DoWork;
            playlistBgWkr.ProgressChanged += playlistBgWkr_UpdateUI;
            playlistBgWkr.RunWorkerCompleted += playlistBgWkr_Completed;
            this.BringToFront();
        }
        /// <summary>
        /// Linear scan comparing the hidden index column with a SONGS position; it returns the row
        /// showing that song, or -1 for a negative argument or when no row holds it. After a sort,
        /// song 4 might be at row 0, so findRowIndex(4) returns 0.
        /// </summary>
        public static int findRowIndex(int indexInSongList)
        {
            if (indexInSongList >= 0)
            {
                for (int i = 0; i < playList.Rows.Count; i++)
                {
                    if (Convert.ToInt16(playList.Rows[i].Cells[0].Value) == indexInSongList)
                        return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns the row position (not a SONGS position) of the first row whose song cell text
        /// equals the title exactly, or -1.
        /// </summary>
        public static int findSongIndexByTitle(string title)
        {
            for (int i = 0; i < playList.Rows.Count; i++)
            {
                if (playList.Rows[i].Cells[3].Value.ToString() == title)
                    return i;
            }
            return -1;
        }
        /// <summary>
        /// Reverses mySelectedRows in place; it runs on the worker for the "reverse" operation
        /// started by a Shift-click.
        /// </summary>
        static void reverseSelRows()
        {
            Console.WriteLine("reversing");
            mySelectedRows.Reverse();
        }
        /// <summary>
        /// Computes the first shown row for a move. "upOrDown" flips a page: Down on the last
        /// visible row (first + 18) returns that row + 1, and Up on the first visible row returns
        /// row - 19, clamped to 0. "upOrDownNoPageChange" shifts the page by one row at the same
        /// edges. "centerCurrentRow" returns row - 9 (19 / 2), clamped to 0, so row 50 gives 41 and
        /// appears tenth. Any other option returns -1.
        /// </summary>
        public static int calcFdsr(string option, int rowIndex, Keys key = Keys.None)
        {
            if (option == "upOrDown")
            {
                if (key == Keys.Down && rowIndex == playList.FirstDisplayedScrollingRowIndex + maxRowsVisible - 1)
                    return rowIndex + 1;
                else if (key == Keys.Up && rowIndex == playList.FirstDisplayedScrollingRowIndex)
                {
                    // First shown 19, current 19, Up: 19 - 19 = 0, so the previous full page is
                    // shown with row 18 at its bottom.
                    return (rowIndex - maxRowsVisible) < 0 ? 0 : (rowIndex - maxRowsVisible);
                }
                else
                    return playList.FirstDisplayedScrollingRowIndex;
            }
            else if (option == "upOrDownNoPageChange")
            {
                if (key == Keys.Down && rowIndex == playList.FirstDisplayedScrollingRowIndex + maxRowsVisible - 1)
                    return playList.FirstDisplayedScrollingRowIndex + 1;
                else if (key == Keys.Up && rowIndex == playList.FirstDisplayedScrollingRowIndex)
                    return (playList.FirstDisplayedScrollingRowIndex - 1) < 0 ? 0 : (playList.FirstDisplayedScrollingRowIndex - 1);
                else
                    return playList.FirstDisplayedScrollingRowIndex;
            }
            else if (option == "centerCurrentRow")
            {
                return (rowIndex - maxRowsVisible / 2) < 0 ? 0 : (rowIndex - maxRowsVisible / 2);
            }
            return -1;
        }
        /// <summary>
        /// Returns an empty string for zero songs; otherwise the count, "track" or "tracks", and
        /// the summed ms of every entry in SONGS, formatted by DisplayInfo.getUpdatedTime. The sum
        /// always covers all of SONGS, whatever count is passed in.
        /// </summary>
        public static string getPlInfoText(int numOfSongs)
        {
            string trackStr = string.Empty;
            double totalMs = 0;
            if (numOfSongs != 0)
            {
                if (numOfSongs > 1)
                    trackStr = " tracks ";
                else if (numOfSongs == 1)
                    trackStr = " track ";
                for (int i = 0; i < SONGS.Count; i++)
                {
                    totalMs += SONGS[i].ms;
                }
                return numOfSongs.ToString() + trackStr + "in playlist , total time: " + DisplayInfo.getUpdatedTime(totalMs, false);
            }
            return trackStr;
        }
        /// <summary>
        /// Compares KeyData, so only an unmodified Down or Up gives 1 or -1; any other key,
        /// including Shift or Ctrl with an arrow, gives 0.
        /// </summary>
        public static int setOffset(KeyEventArgs e)
        {
            if (e.KeyData == Keys.Down)
                return 1;
            else if (e.KeyData == Keys.Up)
                return -1;
            else
                return 0;
        }
        /// <summary>
        /// Limits a reorder offset so the leading edge of the selection stops at the edge of the
        /// visible page. Moving down with the page starting at 0 (last visible row 18): a selection
        /// ending at 15 with offset 6 would reach 21, so offset drops by 3 to 3. If the selection
        /// already ends at 18, offset becomes 1 so the block and page step one row. Moving up works
        /// the same against the first shown row. In both edge cases a left-button drag switches on
        /// autoScrolling.
        /// </summary>
        static void fixOffset()
        {
            if (offset >= 1)
            {
                // mySelectedRows must not be empty here, since Max throws on an empty list;
                // reorders only start while rows are selected.
                if (mySelectedRows.Max() == playList.FirstDisplayedScrollingRowIndex + maxRowsVisible - 1)
                {
                    offset /= Math.Abs(offset);
                    if (MouseButtons == MouseButtons.Left && !autoScrolling)
                    {
                        Console.WriteLine("autoscrolling set to true");
                        autoScrolling = true;
                    }
                }
                else if (mySelectedRows.Max() + offset > (playList.FirstDisplayedScrollingRowIndex + maxRowsVisible - 1))
                {
                    offset -= (mySelectedRows.Max() + offset - (playList.FirstDisplayedScrollingRowIndex + maxRowsVisible - 1));
                    if (MouseButtons == MouseButtons.Left && !autoScrolling)
                    {
                        Console.WriteLine("autoscrolling set to true");
                        autoScrolling = true;
                    }
                }
            }
            else if (offset <= 1)
            {
                if (mySelectedRows.Min() == playList.FirstDisplayedScrollingRowIndex)
                {
                    offset /= Math.Abs(offset);
                    if (MouseButtons == MouseButtons.Left && !autoScrolling)
                    {
                        Console.WriteLine("autoscrolling set to true");
                        autoScrolling = true;
                    }
                }
                else if (mySelectedRows.Min() + offset < playList.FirstDisplayedScrollingRowIndex)
                {
                    // First shown row 10, selection starting at 12, offset -5: 12 - 5 = 7 is above
                    // the page, so offset rises by 3 to -2 and the block starts at row 10.
                    offset += (playList.FirstDisplayedScrollingRowIndex - (mySelectedRows.Min() + offset));
                    if (MouseButtons == MouseButtons.Left && !autoScrolling)
                    {
                        Console.WriteLine("autoscrolling set to true");
                        autoScrolling = true;
                    }
                }
            }
        }
        /// <summary>
        /// Rows times row height, capped at maxPlayListHeight: 5 rows give 100 pixels, 25 rows
        /// would give 500 and return 380.
        /// </summary>
        public static int calcNewPlaylistHeight(int upperBound)
        {
            if (upperBound * playList.RowTemplate.Height > maxPlayListHeight)
                return maxPlayListHeight;
            else
                return upperBound * playList.RowTemplate.Height;
        }
        /// <summary>
        /// Tells whether the selected rows form one unbroken run. Each sorted index minus its
        /// position must be the same value: {4,5,6} gives 4,4,4, one distinct value, so true; {4,6}
        /// gives 4,5, so false. An empty selection is true. Shift+arrow does nothing unless this
        /// holds.
        /// </summary>
        static bool plSelConsistent()
        {
            List<int> tempList = new List<int>(mySelectedRows);
            tempList.Sort();
            var diffs = tempList.Select((i, j) => i - j).Distinct().Skip(1);
            if (diffs.Any())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// True when the row lies on the visible page, first shown row to first shown row + 18
        /// inclusive; -1 is never on it.
        /// </summary>
        public static bool rowOnCurrentPage(int rowIndex)
        {
            if (rowIndex >= playList.FirstDisplayedScrollingRowIndex && rowIndex <= playList.FirstDisplayedScrollingRowIndex + maxRowsVisible - 1)
                return true;
            else
                return false;
        }
        /// <summary>
        /// False when the move goes down while the lowest selected row is below the page, or up
        /// while the highest selected row is above it; a zero move is always true. Reorders start
        /// only when this holds, so the block never moves from off-screen.
        /// </summary>
        static bool frontRowOnCurrentPage(int rowGrabbed, int destinationRow)
        {
            if ((destinationRow - rowGrabbed >= 1 && mySelectedRows.Max() > playList.FirstDisplayedScrollingRowIndex + maxRowsVisible - 1) ||
                (destinationRow - rowGrabbed <= -1 && mySelectedRows.Min() < playList.FirstDisplayedScrollingRowIndex))
                return false;
            return true;
        }
        /// <summary>
        /// True when the selection spans at most 19 rows (max - min &lt;= 18); Ctrl+arrow then
        /// moves by the current row, otherwise by the selection's front row.
        /// </summary>
        static bool allRowsFitOnePage()
        {
            if (mySelectedRows.Max() - mySelectedRows.Min() > maxRowsVisible - 1)
                return false;
            return true;
        }
        /// <summary>
        /// False only at the ends of the list: Up on row 0 or Down on the last row.
        /// </summary>
        public static bool canMoveFrom(int currentRowIndex, Keys direction)
        {
            if ((direction == Keys.Up && currentRowIndex == 0) || (direction == Keys.Down && currentRowIndex == playList.Rows.Count - 1))
                return false;
            return true;
        }
        /// <summary>
        /// True when shifting every selected row by destination minus grabbed row keeps them all
        /// between 0 and the last row; a zero shift gives false.
        /// </summary>
        static bool canMoveSelection(int rowGrabbed, int destinationRow)
        {
            if ((destinationRow - rowGrabbed >= 1 && mySelectedRows.Max() + (destinationRow - rowGrabbed) <= playList.Rows.Count - 1) ||
                (destinationRow - rowGrabbed <= -1 && mySelectedRows.Min() + (destinationRow - rowGrabbed) >= 0))
                return true;
            return false;
        }
        /// <summary>
        /// Colours the playback row through its own DefaultCellStyle, which stays with the row
        /// object when a reorder removes and reinserts it. "hide" returns the row to white and
        /// "show" marks it; any other string only refreshes. A row index of -1 does nothing at all,
        /// including the optional focus.
        /// </summary>
        public static void updatePlaybackRow(int playbackRowIndex, string hideOrShow, bool focusOnPlaylist = false, int rowToFocusOn = -1)
        {
            Action<int> removeColor = index =>
            {
                playList.Rows[index].DefaultCellStyle.ForeColor = System.Drawing.Color.White;
                playList.Rows[index].DefaultCellStyle.SelectionForeColor = System.Drawing.Color.White;
            };
            Action<int> setColor = index =>
            {
                playList.Rows[index].DefaultCellStyle.ForeColor = songPlayingTextColor;
                playList.Rows[index].DefaultCellStyle.SelectionForeColor = songPlayingTextColor;
            };
            if (playbackRowIndex != -1)
            {
                if (hideOrShow == "hide")
                {
                    removeColor(playbackRowIndex);
                    if (focusOnPlaylist)
                        focusOnPlayList(rowToFocusOn);
                }
                else if (hideOrShow == "show")
                {
                    setColor(playbackRowIndex);
                    if (focusOnPlaylist)
                        focusOnPlayList(rowToFocusOn);
                }
                playList.Refresh();
            }
        }
        /// <summary>
        /// Clears the grid selection, mySelectedRows and the current cell. With checkConditions
        /// this happens only when rows exist and the UI is not blocked; with false it happens
        /// unconditionally.
        /// </summary>
        public static void leavePlayList(bool checkConditions = true)
        {
            if (checkConditions)
            {
                if (playList.Rows.Count > 0 && !MainWindow.UI_Blocked)
                {
                    playList.ClearSelection();
                    mySelectedRows.Clear();
                    playList.CurrentCell = null;
                }
            }
            else if (!checkConditions)
            {
                playList.ClearSelection();
                mySelectedRows.Clear();
                playList.CurrentCell = null;
            }
        }
        /// <summary>
        /// The fdsr parameter hides the static field of the same name here. A row to select is
        /// applied only while the WinShown setting is true, making it the only selected row and its
        /// song cell current; RowStateChanged updates mySelectedRows from those changes. Any
        /// exception from setting ActiveControl is ignored, and focus is set either way.
        /// </summary>
        public static void focusOnPlayList(int rowToSelect = -1, int fdsr = -1)
        {
            if (fdsr != -1)
                playList.FirstDisplayedScrollingRowIndex = fdsr;
            if (rowToSelect != -1 && Program.settings[(int)DictKeys.WinShown])
            {
                playList.ClearSelection();
                playList.Rows[rowToSelect].Selected = true;
                playList.CurrentCell = playList.Rows[rowToSelect].Cells[3];
            }
            try
            {
                MainWindow.MW.ActiveControl = playList;
            }
            catch { }
            playList.Focus();
        }
        /// <summary>
        /// Writes "1.", "2.", ... into the number column for rows 0 up to, but not including, the
        /// bound; fixNoColumn(5) rewrites rows 0 to 4, and no argument means every row.
        /// </summary>
        public static void fixNoColumn(int upperBoundIndex_notIncluded = -1)
        {
            int upper = -1;
            if (upperBoundIndex_notIncluded != -1)
                upper = upperBoundIndex_notIncluded;
            else
                upper = playList.Rows.Count;
            for (int i = 0; i < upper; i++)
            {
                playList.Rows[i].Cells[2].Value = (i + 1).ToString() + ".";
            }
        }
        /// <summary>
        /// Only computes the neighbouring row for MainBgWorker, wrapping around: "prev" on row 0
        /// gives the last row and "next" on the last row gives 0. Selection is not changed, and a
        /// current row must exist.
        /// </summary>
        public static void loopedSelecting(string operation)
        {
            if (operation == "prev")
            {
                if (playList.CurrentRow.Index > 0)
                    MainBgWorker.rowIndex = playList.CurrentRow.Index - 1;
                else
                    MainBgWorker.rowIndex = playList.Rows.Count - 1;
            }
            else if (operation == "next")
            {
                if (playList.CurrentRow.Index < playList.Rows.Count - 1)
                    MainBgWorker.rowIndex = playList.CurrentRow.Index + 1;
                else
                    MainBgWorker.rowIndex = 0;
            }
        }
        /// <summary>
        /// Only while the playlist is shown: the label is hidden, given the text, placed so its
        /// right edge sits 28 pixels inside the window's right edge (using its width for the new
        /// text), then shown again.
        /// </summary>
        public static void updatePlInfo(string text)
        {
            if (Program.settings[(int)DictKeys.WinShown] == true)
            {
                MainWindow.MW.plInfo.Hide();
                MainWindow.MW.plInfo.Text = text;
                MainWindow.MW.plInfo.Location = new Point(MainWindow.MW.Width - MainWindow.MW.plInfo.Width - 28, MainWindow.MW.plInfo.Location.Y);
                MainWindow.MW.plInfo.Show();
            }
        }
        /// <summary>
        /// Negative values become 0, so callers can pass computed rows such as row - 9 without
        /// checking.
        /// </summary>
        public static void setFirstDisplayedScrollingRowIndex(int value)
        {
            if (value < 0)
                value = 0;
            playList.FirstDisplayedScrollingRowIndex = value;
        }
        /// <summary>
        /// Clicking the sorted column again toggles Ascending and Descending; a different column
        /// starts Ascending. Sorting reorders rows only, and the hidden index column keeps each row
        /// tied to its SONGS entry.
        /// </summary>
        public static void sortPlaylist(DataGridViewColumn column)
        {
            if (playList.SortedColumn == column)
            {
                if (playList.SortOrder == SortOrder.Ascending)
                {
                    playList.Sort(column, ListSortDirection.Descending);
                }
                else if (playList.SortOrder == SortOrder.Descending || playList.SortOrder == SortOrder.None)
                {
                    playList.Sort(column, ListSortDirection.Ascending);
                }
            }
            else if (playList.SortedColumn != column)
            {
                playList.Sort(column, ListSortDirection.Ascending);
            }
        }
        /// <summary>
        /// Called after a reorder (case 4) and after a delete (case 5), since the rows then no
        /// longer follow the sort shown.
        /// </summary>
        public static void setSortedStatusToNone()
        {
            if (playList.SortedColumn != null)
            {
                int index = playList.SortedColumn.Index;
                playList.Columns[index].SortMode = DataGridViewColumnSortMode.NotSortable;
                playList.Columns[index].SortMode = DataGridViewColumnSortMode.Automatic; //did this so that the diagonal arrow in the header disappears
            }
        }
        /// <summary>
        /// The list is copied first because moving the current cell and re-selecting rows can raise
        /// RowStateChanged, which edits mySelectedRows; afterwards the list is rebuilt from the
        /// copy. "add" appends the new current row so it is last; "remove" leaves it out, the
        /// caller having already deselected the row it gave up.
        /// </summary>
        public static void alterOneRowSelection(string operation, int newCurrentRowIndex)
        {
            var temp_list = new List<int>(mySelectedRows);
            playList.CurrentCell = playList.Rows[newCurrentRowIndex].Cells[3];
            foreach (int i in temp_list)
            {
                // Mono's DataGridView selects a lone cell where .NET's, in FullRowSelect, selects
                // its row.
                playList.Rows[i].Selected = true;
            }
            mySelectedRows.Clear();
            mySelectedRows.AddRange(temp_list);
            if (operation == "add")
                mySelectedRows.Add(newCurrentRowIndex);
        }
        /// <summary>
        /// Moves the whole selection one row with Ctrl+Up or Ctrl+Down. A selection spanning more
        /// than a page grabs its front row (lowest for Up, highest for Down); otherwise the current
        /// row is grabbed. The destination is one row past the grabbed row, and the move runs as
        /// "reorder" with fixOffset. Example: rows {3,4,5} selected, current 5, Ctrl+Up: grabbed 5,
        /// destination 4, offset -1, giving {2,3,4}.
        /// </summary>
        public static void ctrlDown_CtrlUp_Scenario(KeyEventArgs e)
        {
            e.SuppressKeyPress = true;
            if (!playlistBgWkr.IsBusy)
            {
                int index = -1;
                if (e.KeyCode == Keys.Down)
                {
                    index = mySelectedRows.Max();
                }
                else if (e.KeyCode == Keys.Up)
                {
                    index = mySelectedRows.Min();
                }
                if (canMoveFrom(index, e.KeyCode))
                {
                    if (!allRowsFitOnePage())
                    {
                        if (e.KeyCode == Keys.Up)
                        {
                            rowGrabbed = mySelectedRows.Min();
                            index = mySelectedRows.Min() - 1;
                        }
                        else if (e.KeyCode == Keys.Down)
                        {
                            rowGrabbed = mySelectedRows.Max();
                            index = mySelectedRows.Max() + 1;
                        }
                    }
                    else
                    {
                        if (e.KeyCode == Keys.Up)
                        {
                            rowGrabbed = playList.CurrentRow.Index;
                            index = playList.CurrentRow.Index - 1;
                        }
                        else if (e.KeyCode == Keys.Down)
                        {
                            rowGrabbed = playList.CurrentRow.Index;
                            index = playList.CurrentRow.Index + 1;
                        }
                    }
                    if (frontRowOnCurrentPage(rowGrabbed, index))
                        MainWindow.MW.BeginInvoke(new Action(() =>
                        {
                            // BeginInvoke posts the start to the UI message loop, so it runs after
                            // this key event has returned; the lambda uses index as it is when the
                            // post runs.
                            playlistBgWkr.RunWorkerAsync(new object[] { "reorder", new DataGridViewCellEventArgs(3, index), "fixOffset" });
                        }));
                }
            }
        }
        /// <summary>
        /// SelectAll can move the shown page, so the first shown row is saved and put back, with
        /// blockPlScrollUpdate keeping the external scroll control from following the intermediate
        /// scroll. The current row's index is then moved to the end of mySelectedRows.
        /// </summary>
        public static void selectAllRows()
        {
            int tempfdsr = playList.FirstDisplayedScrollingRowIndex;
            PlScroll.blockPlScrollUpdate = true;
            playList.SelectAll();
            playList.FirstDisplayedScrollingRowIndex = tempfdsr;
            PlScroll.blockPlScrollUpdate = false;
            mySelectedRows.Remove(playList.CurrentRow.Index);
            mySelectedRows.Add(playList.CurrentRow.Index);
        }
        /// <summary>
        /// Shows or hides the playlist by resizing the main window around a fixed centre. The
        /// window is first re-centred if Program.ifWinOnScreen reports it off-screen before or
        /// after the change. Each elapsed millisecond moves the left edge 1 pixel and changes the
        /// width by 2, so with a width difference of 200 the left edge moves 100 pixels: after 30
        /// ms it has moved 30 and the width has changed by 60. Both values are clamped to their
        /// final values. This runs from DoWork and changes the window through Invoke.
        /// </summary>
        public static void animatePlaylist(string option)
        {
            bool[] result = Program.ifWinOnScreen(MainWindow.MW, "before");
            if (!result[0] || !result[1])
            {
                Program.centerWin(MainWindow.MW, "xy");
            }
            else
            {
                result = Program.ifWinOnScreen(MainWindow.MW, "after");
                if (!result[0] || !result[1])
                {
                    Program.centerWin(MainWindow.MW, "xy");
                }
            }
            long prevElapsed = 0;
            int origMWLoc = MainWindow.MW.Location.X;
            int finalWinLoc = -1;
            if (option == "hide")
            {
                finalWinLoc = MainWindow.MW.Location.X +
                (MainWindow.withPlaylistWinWidth - MainWindow.noPlaylistWinWidth) / 2; //final win loc when plWin is diappeared
                int finalWinWidth = MainWindow.noPlaylistWinWidth;
                plAnimSW.Restart();
                while (MainWindow.MW.Location.X < finalWinLoc) //loop will run only if win moves right during animation. w 0 win does not move
                {
                    // Acts only when the stopwatch has advanced by a whole millisecond, so each
                    // step changes the position and width at least once.
                    if (plAnimSW.ElapsedMilliseconds > prevElapsed)
                    {
                        prevElapsed = plAnimSW.ElapsedMilliseconds;
                        int newWinLoc = origMWLoc + (int)prevElapsed;
                        int newWinWidth = MainWindow.withPlaylistWinWidth - 2 * (int)prevElapsed;
                        if (newWinLoc >= finalWinLoc)
                        {
                            newWinLoc = finalWinLoc;
                            newWinWidth = finalWinWidth;
                        }
                        else if (newWinWidth <= finalWinWidth)
                        {
                            newWinWidth = finalWinWidth;
                            newWinLoc = finalWinLoc;
                        }
                        // Invoke waits until the UI thread has moved and resized the window before
                        // the next step is computed.
                        MainWindow.MW.Invoke(new Action(() =>
                            {
                                MainWindow.MW.Location = new Point(newWinLoc, MainWindow.MW.Location.Y);
                                MainWindow.MW.Width = newWinWidth;
                                MainWindow.MW.Update();
                            }));
                        Application.DoEvents();
                    }
                }
                plAnimSW.Stop();
            }
            else if (option == "show")
            {
                finalWinLoc = MainWindow.MW.Location.X -
                (MainWindow.withPlaylistWinWidth - MainWindow.noPlaylistWinWidth) / 2; //final win loc when plWin is shown
                int finalWinWidth = MainWindow.withPlaylistWinWidth;
                plAnimSW.Restart();
                while (MainWindow.MW.Location.X > finalWinLoc) //loop will run only if win moves left during animation. w 0 win does not move
                {
                    if (plAnimSW.ElapsedMilliseconds > prevElapsed)
                    {
                        prevElapsed = plAnimSW.ElapsedMilliseconds;
                        int newWinLoc = origMWLoc - (int)prevElapsed;
                        int newWinWidth = MainWindow.noPlaylistWinWidth + 2 * (int)prevElapsed;
                        // Unlike the hide branch, both clamps are separate checks, so whichever
                        // limit is reached first snaps both position and width to their final
                        // values.
                        if (newWinLoc <= finalWinLoc)
                        {
                            newWinLoc = finalWinLoc;
                            newWinWidth = finalWinWidth;
                        }
                        if (newWinWidth >= finalWinWidth)
                        {
                            newWinWidth = finalWinWidth;
                            newWinLoc = finalWinLoc;
                        }
                        MainWindow.MW.Invoke(new Action(() =>
                            {
                                MainWindow.MW.Location = new Point(newWinLoc, MainWindow.MW.Location.Y);
                                MainWindow.MW.Width = newWinWidth;
                                MainWindow.MW.Update();
                            }));
                        Application.DoEvents();
                    }
                }
                plAnimSW.Stop();
            }
        }
        #region event handlers
        /// <summary>
        /// Hooked to MouseEnter. Unless the UI is blocked, it clears the status bar text and
        /// records the mouse as over the list; wheel scrolling is enabled only with more rows than
        /// one page.
        /// </summary>
        public static void playList_EnablingScrolling(object sender, EventArgs e)
        {
            if (!MainWindow.UI_Blocked)
            {
                MainWindow.MW.statusBarLabel.Text = string.Empty;
                mouseOverPlaylist = true;
            }
            if (playList.Rows.Count > maxRowsVisible)
                canScroll = true;
        }
        public static void playList_DisablingScrolling(object sender, EventArgs e)
        {
            canScroll = false;
            mouseOverPlaylist = false;
        }
        /// <summary>
        /// Keeps mySelectedRows in step with row selection events. While a row is grabbed, the
        /// reorder removes and reinserts rows and updates mySelectedRows itself, so these events
        /// are ignored.
        /// </summary>
        public static void playList_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
            if (e.StateChanged == DataGridViewElementStates.Selected && rowGrabbed == -1)
            {
                if (e.Row.Selected == false)
                {
                    mySelectedRows.Remove(e.Row.Index);
                }
                else if (e.Row.Selected == true)
                {
                    mySelectedRows.Add(e.Row.Index);
                }
            }
        }
        /// <summary>
        /// Clears the selection for a left-button event when the list has rows, subject to the
        /// checks in leavePlayList.
        /// </summary>
        public static void playlist_Leave(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && playList.Rows.Count > 0)
            {
                leavePlayList();
            }
        }
        /// <summary>
        /// Runs on the worker thread and dispatches on args[0]. Most branches only compute values
        /// into static fields and report a progress code; the delete, hide and show branches change
        /// controls themselves through MainWindow.MW.Invoke.
        /// </summary>
        public static void playlistBgWkr_DoWork(object sender, DoWorkEventArgs e)
        {
            args = e.Argument as object[];
            if ((args[0] as string) == "upOrDown")
            {
                // Current row visible: calcFdsr flips the page only when the move crosses its
                // edge. Otherwise the page is centred on the row being moved to (current +
                // offset); progress case 1 then moves the current cell by offset.
                offset = setOffset(args[2] as KeyEventArgs);
                if (rowOnCurrentPage(playList.CurrentRow.Index))
                {
                    fdsr = calcFdsr("upOrDown", playList.CurrentRow.Index, (args[2] as KeyEventArgs).KeyData);
                }
                else
                {
                    fdsr = calcFdsr("centerCurrentRow", playList.CurrentRow.Index + offset, (args[2] as KeyEventArgs).KeyData);
                }
                playlistBgWkr.ReportProgress(1);
            }
            else if ((args[0] as string) == "deselectToOne")
            {
                // Reduces a multi-row selection to the current row. The page is centred on it only
                // if it is off-screen; progress case 3 clears the selection and selects that row
                // again.
                offset = setOffset(args[2] as KeyEventArgs);
                if (!rowOnCurrentPage(playList.CurrentRow.Index))
                {
                    fdsr = calcFdsr("centerCurrentRow", playList.CurrentRow.Index, (args[2] as KeyEventArgs).KeyData);
                }
                else
                {
                    fdsr = playList.FirstDisplayedScrollingRowIndex;
                }
                playlistBgWkr.ReportProgress(3);
            }
            else if ((args[0] as string) == "upOrDownFirstLast")
            {
                // Wraps an arrow press at either end. With 10 rows, current 9 gives |9 - 9| = 0
                // and current 0 gives |0 - 9| = 9; progress case 2 makes that row current and the
                // first shown row.
                newCurrentRow = Math.Abs(playList.CurrentRow.Index - (playList.Rows.Count - 1));
                playlistBgWkr.ReportProgress(2);
            }
            else if ((args[0] as string) == "reorder")
            {
                // Marks the search window to refresh, since row positions change.
                SearchWindow.mustRefresh = true;
                // Destination row minus grabbed row, before any limit: grabbing row 5 and entering
                // row 8 gives 3.
                offset = (args[1] as DataGridViewCellEventArgs).RowIndex - rowGrabbed;
                if ((args[2] as string) == "fixOffset")
                {
                    fixOffset();
                }
                newCurrentRow = rowGrabbed + offset;
                movedRowIndices.Clear();
                movedRowIndices.AddRange(mySelectedRows);
                // Sorted so that movedRows[j] matches movedRowIndices[j], and rows are later removed
                // in descending order and reinserted in ascending order.
                movedRowIndices.Sort();
                movedRows.Clear();
                //offset and rowGrabbed are definite here
                if (offset == 1)
                {
                    // A one-row step recomputes the first shown row so the page follows the block
                    // when its front row is at the page edge.
                    fdsr = calcFdsr("upOrDownNoPageChange", mySelectedRows.Max(), Keys.Down);
                }
                else if (offset == -1)
                {
                    fdsr = calcFdsr("upOrDownNoPageChange", mySelectedRows.Min(), Keys.Up);
                }
                //offset and rowGrabbed are definite here
                for (int i = 0; i < mySelectedRows.Count; i++)
                {
                    movedRows.Add(playList.Rows[movedRowIndices[i]]);
                    // Each stored selection index moves with its row; progress case 4 selects the
                    // rows again at these new positions.
                    mySelectedRows[i] += offset;
                }
                playlistBgWkr.ReportProgress(4);
            }
            else if ((args[0] as string) == "reverse")
            {
                // No progress is reported for this operation.
                reverseSelRows();
            }
            else if ((args[0] as string) == "delete")
            {
                if (mySelectedRows.Count > 0)
                {
                    // Stays set, and UI elements stay disabled, until progress case 5.
                    playlistBusy = true;
                    MainWindow.MW.Invoke(new Action(() =>
                        {
                            MainWindow.enableUiElements(false);
                        }));
                    SearchWindow.mustRefresh = true;
                    // Delete works in four passes: mark SONGS entries of selected rows null,
                    // remove the selected rows on the UI thread, compact SONGS, then renumber the
                    // hidden index column and the shuffle list to the compacted positions.
                    bool currPlayingFlag = false; // the currently playing song is among those to be deleted
                    int songsDeleted = 0;
                    int songsDeletedBeforeCP = 0;
                    //array that marks songs to be deleted in SONGS, and array to shuffleList
                    foreach (DataGridViewRow row in playList.SelectedRows)
                    {
                        songsDeleted++;
                        // Deleted songs before the playing one are counted, so its SONGS position
                        // can be shifted down by that count at the end.
                        if (Convert.ToInt16(row.Cells[0].Value) < Player.currentlyPlaying)
                        {
                            songsDeletedBeforeCP++;
                        }
                        else if (Convert.ToInt16(row.Cells[0].Value) == Player.currentlyPlaying)
                            currPlayingFlag = true;
                        // Marking with null rather than removing keeps every other SONGS position
                        // valid while the remaining rows are still being read.
                        SONGS[Convert.ToInt16(row.Cells[0].Value)] = null;
                        if (RepeatShuffle.shuffleList.Count > 0)
                            RepeatShuffle.shuffleList.RemoveAt(RepeatShuffle.shuffleList.IndexOf(Convert.ToInt16(row.Cells[0].Value)));
                    }
                    //end array that marks songs to be deleted in SONGS
                    //delete the marked rows from playlist
                    MainWindow.MW.Invoke(new Action(() =>
                    {
                        foreach (DataGridViewRow row in playList.SelectedRows)
                        {
                            playList.Rows.RemoveAt(row.Index);
                        }
                        playList.ClearSelection();
                        playList.CurrentCell = null;
                        mySelectedRows.Clear();
                        //end of deletion of rows from playlist
                        //fixing no. column
                        fixNoColumn();
                    }
                    ));
                    //after deleting a song row
                    if (playList.Rows.Count * playList.RowTemplate.Height < maxPlayListHeight)
                    {
                        MainWindow.MW.Invoke(new Action(() => { playList.Height = playList.Rows.Count * playList.RowTemplate.Height; }));
                    }
                    else
                    {
                        MainWindow.MW.Invoke(new Action(() => { playList.Height = maxPlayListHeight; }));
                    }
                    //deleting songs from SONGS array (deleted rows are marked with null)
                    for (int i = SONGS.Count - 1; i >= 0; i--)
                    {
                        if (SONGS[i] == null)
                            SONGS.RemoveAt(i);
                    }
                    //updating no. column and index column
                    var indicesInSONGS = new List<int>();
                    foreach (DataGridViewRow row in playList.Rows)
                    {
                        indicesInSONGS.Add(Convert.ToInt16(row.Cells[0].Value));
                    }
                    // Worked example: 5 songs, rows holding 1 and 3 deleted; the remaining old
                    // positions sort to {0,2,4}, so 0 stays 0, 2 becomes 1 and 4 becomes 2. A song
                    // playing at 4, with 2 deletions before it, becomes 4 - 2 = 2, matching.
                    indicesInSONGS.Sort();
                    // Each old index maps to its place among those left; the shuffle list is
                    // mapped in one pass, so an entry already rewritten is not taken for an old one.
                    RepeatShuffle.shuffleList = RepeatShuffle.shuffleList.Select(index => indicesInSONGS.IndexOf(index)).ToList();
                    MainWindow.MW.Invoke(new Action(() =>
                    {
                    foreach (DataGridViewRow row in playList.Rows)
                    {
                        int indexInSONGS = indicesInSONGS.IndexOf(Convert.ToInt16(row.Cells[0].Value));
                        row.Cells[0].Value = indexInSONGS;
                    }
                    }));
                    //
                    if (currPlayingFlag)
                    {
                        Player.currentlyPlaying = -1;
                        RepeatShuffle.shuffleList.Clear();
                    }
                    else
                    {
                        if (playList.Rows.Count > 0)
                        {
                            if (Player.currentlyPlaying != -1)
                                Player.currentlyPlaying -= songsDeletedBeforeCP;
                        }
                        else
                        {
                            Player.currentlyPlaying = -1;
                        }
                    }

                    scrollButtonHeight = PlScroll.calcScrollButtonHeight(playList.Rows.Count);
                    MainBgWorker.plInfoText = getPlInfoText(SONGS.Count);
                    playlistBgWkr.ReportProgress(5);
                }
            }
            else if ((args[0] as string) == "updateTag")
            {
                // Passes the current row index and the tag editor's text boxes; progress case 6
                // closes the editor and re-enables its controls.
                Song.updateTag(playList.CurrentRow.Index, TagEditWindow.TE.edit_artist.Text, TagEditWindow.TE.edit_title.Text);
                playlistBgWkr.ReportProgress(6);
            }
            else if ((args[0] as string) == "hidingPlaylist")
            {
                // The setting is changed first, so focusOnPlayList and the key handlers treat the
                // playlist as hidden during the animation.
                Program.settings[(int)DictKeys.WinShown] = false;
                MainWindow.MW.Invoke(new Action(() =>
                {
                    TopMenu.togglePlaylistToolStripMenuItem.Text = "Show playlist";
                    MainWindow.MW.plInfo.Hide();
                    playList.Hide();
                    MainWindow.MW.Refresh();
                    TopMenu.showSortDropDownMenu(false);
                }));
                animatePlaylist("hide");
                MainWindow.MW.Invoke(new Action(() =>
                    {
                        playList.ClearSelection();
                        playList.CurrentCell = null;
                    }));
                playlistBgWkr.ReportProgress(7);
            }
            else if ((args[0] as string) == "showingPlaylist")
            {
                Program.settings[(int)DictKeys.WinShown] = true;
                MainWindow.MW.Invoke(new Action(() => { TopMenu.togglePlaylistToolStripMenuItem.Text = "Hide playlist"; }));
                if (Player.track != null)
                {
                    // With nothing playing, findRowIndex gives -1, which is not on the page;
                    // centring then gives -10, clamped to 0.
                    int rowIndex = findRowIndex(Player.currentlyPlaying);
                    if (!rowOnCurrentPage(rowIndex))
                        MainWindow.MW.Invoke(new Action(() =>
                            {
                                playList.FirstDisplayedScrollingRowIndex = calcFdsr("centerCurrentRow", rowIndex);
                            }));
                }
                MainWindow.MW.Invoke(new Action(() =>
                    {
                        playList.ClearSelection();
                        playList.CurrentCell = null;
                    }));
                animatePlaylist("show");
                string text = getPlInfoText(SONGS.Count);
                MainWindow.MW.Invoke(new Action(() =>
                {
                    playList.Show();
                    playList.Refresh();
                    // The sort menu is offered only with at least two songs, as in progress case
                    // 5.
                    if (SONGS.Count >= 2)
                        TopMenu.showSortDropDownMenu(true);
                    updatePlInfo(text);
                })); playlistBgWkr.ReportProgress(7);
            }
        }
        /// <summary>
        /// Applies the results that DoWork left in the static fields, chosen by the progress code
        /// DoWork reports: 1 arrow move, 2 wrap-around, 3 reduce to one row, 4 reorder, 5 after
        /// delete, 6 after tag update, 7 after showing or hiding.
        /// </summary>
        public static void playlistBgWkr_UpdateUI(object sender, ProgressChangedEventArgs e)
        {
            switch (e.ProgressPercentage)
            {
                case 1:
                    playList.FirstDisplayedScrollingRowIndex = fdsr;
                    playList.CurrentCell = playList.Rows[playList.CurrentRow.Index + offset].Cells[3];
                    break;
                case 2:
                    focusOnPlayList(newCurrentRow, newCurrentRow);
                    break;
                case 3:
                    playList.ClearSelection();
                    focusOnPlayList(playList.CurrentRow.Index, fdsr);
                    break;
                case 4:
                    // Rows are removed from the highest index down so the lower indices stay
                    // valid, then inserted from the lowest up. Example: {3,4,5} with offset -1:
                    // remove 5, 4, 3, then insert the row from 3 at 2, from 4 at 3 and from 5 at
                    // 4, so the row that was at 2 ends at 5.
                    for (int i = movedRowIndices.Count - 1; i >= 0; i--)
                        playList.Rows.RemoveAt(movedRowIndices[i]);
                    for (int j = 0; j < movedRowIndices.Count; j++)
                        playList.Rows.Insert(movedRowIndices[j] + offset, movedRows[j]);
                    if (playList.Rows.Count > maxRowsVisible)
                        playList.FirstDisplayedScrollingRowIndex = fdsr;
                    playList.CurrentCell = playList.Rows[newCurrentRow].Cells[3];
                    for (int s = 0; s < movedRowIndices.Count; s++)
                        playList.Rows[mySelectedRows[s]].Selected = true;
                    // Moves the new current row's index to the end of mySelectedRows.
                    mySelectedRows.Remove(playList.CurrentRow.Index);
                    mySelectedRows.Add(playList.CurrentRow.Index);
                    // Renumbering stops just past the last row either position touched: down by 2
                    // to {6,7,8} renumbers rows 0 to 8; up by 1 to {2,3,4} renumbers 0 to 5,
                    // covering old row 5.
                    if (offset >= 1)
                        fixNoColumn(mySelectedRows.Max() + 1);
                    else if (offset <= -1)
                        fixNoColumn(mySelectedRows.Max() - offset + 1);
                    playList.Refresh();
                    setSortedStatusToNone();
                    break;
                case 5:
                    updatePlInfo(MainBgWorker.plInfoText);
                    PlScroll.setScrollButtonHeight(scrollButtonHeight);
                    PlScroll.updatePlScroll(0, PlScroll.calcAfterScrollProperButtonPos(playList.Rows.Count, MainWindow.MW.scrollButton.Height));
                    // Once the rows fit on one page, the grid gets back the width of the hidden
                    // scroll bar, which is hidden together with its button.
                    if (playList.Rows.Count <= maxRowsVisible && playList.Width < playlistNoScrollWidth)
                    {
                        playList.Width = playlistNoScrollWidth;
                        MainWindow.MW.scrollBar.Visible = false;
                        MainWindow.MW.scrollButton.Visible = false;
                        MainWindow.MW.scrollButton.Height = maxScrollButtonHeight;
                    }
                    setSortedStatusToNone();
                    // While a song is loading the UI stays disabled here.
                    if (!Player.loadingSong)
                        MainWindow.enableUiElements(true);
                    playlistBusy = false;
                    if (SONGS.Count >= 2)
                        TopMenu.showSortDropDownMenu(true);
                    else
                        TopMenu.showSortDropDownMenu(false);
                    break;
                case 6:
                    TagEditWindow.closeTagEditWin();
                    MainWindow.MW.statusBarLabel.Text = string.Empty;
                    TagEditWindow.TE.edit_artist.Enabled = true;
                    TagEditWindow.TE.edit_title.Enabled = true;
                    TagEditWindow.TE.saveButton.Enabled = true;
                    TagEditWindow.TE.cancelButton.Enabled = true;
                    TagEditWindow.TE.UseWaitCursor = false;
                    break;
                case 7:
                    MainWindow.enableUiElements(true);
                    MainWindow.playlist_animating = false;
                    Program.writeSettingsToFile();
                    break;
                default: break;
            }
        }
        /// <summary>
        /// Released mouse: the grab ends. Held mouse (a drag): the grabbed row follows the block by
        /// offset so the next cell enter measures from its new place. While autoScrolling, a cell
        /// enter one more row ahead is raised, so a drag held at a page edge keeps stepping:
        /// grabbed 18, offset 1 gives 19, and row 20 is entered.
        /// </summary>
        public static void playlistBgWkr_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            if (Control.MouseButtons == MouseButtons.None)
            {
                rowGrabbed = -1;
            }
            else
            {
                rowGrabbed += offset;
                if (autoScrolling)
                    playList.OnCellMouseEnter(new DataGridViewCellEventArgs(3, rowGrabbed + offset));
            }
        }
        /// <summary>
        /// Ignores and suppresses keys while a scroll or track bar is dragged, nothing is selected,
        /// a player control button is active, the UI is blocked or the playlist is hidden. Branch
        /// order matters: the plain-arrow test compares KeyData, so Ctrl+arrow and Shift+arrow fall
        /// through to later branches, and Ctrl+Shift+arrow fails the Ctrl test and reaches the
        /// Shift branch.
        /// </summary>
        public static void playList_KeyDown(object sender, KeyEventArgs e)
        {
            if (PlScroll.plScrollGrabbed || TrackBar.grabbed || mySelectedRows.Count == 0 || PlayerControlButton.plCtrlBtnState != string.Empty
                || MainWindow.UI_Blocked || Program.settings[(int)DictKeys.WinShown] == false)
            {
                e.SuppressKeyPress = true;
                return;
            }
            if (e.KeyData == Keys.Down || e.KeyData == Keys.Up)
            {
                e.SuppressKeyPress = true;
                canScroll = false;
                // One row selected: step to the neighbour, or wrap around at either end. Several
                // rows selected: reduce to the current row without moving.
                if (mySelectedRows.Count == 1)
                {
                    if ((e.KeyData == Keys.Down && playList.CurrentRow.Index != playList.Rows.Count - 1) ||
                            (e.KeyData == Keys.Up && playList.CurrentRow.Index != 0))
                    {
                        if (!playlistBgWkr.IsBusy)
                            MainWindow.MW.BeginInvoke(new Action(() =>
                            {
                                playlistBgWkr.RunWorkerAsync(new object[] { "upOrDown", sender, e });
                            }));
                    }
                    else
                    {
                        if (!playlistBgWkr.IsBusy)
                            MainWindow.MW.BeginInvoke(new Action(() =>
                            {
                                playlistBgWkr.RunWorkerAsync(new object[] { "upOrDownFirstLast", sender, e });
                            }));
                    }
                }
                else if (mySelectedRows.Count > 1)
                {
                    if (!playlistBgWkr.IsBusy)
                        MainWindow.MW.BeginInvoke(new Action(() =>
                        {
                            playlistBgWkr.RunWorkerAsync(new object[] { "deselectToOne", sender, e });
                        }));
                }
            }
            else if (e.KeyData == Keys.Next || e.KeyData == Keys.Prior)
            {
                // Page keys drop the selection before the page changes.
                playList.ClearSelection();
                canScroll = false;    //make sure playList does not move while ctrlbutton is held and option is pressed 
            }
            else if (ModifierKeys == Keys.Control && e.KeyCode == Keys.Down || ModifierKeys == Keys.Control && e.KeyCode == Keys.Up)
            {
                ctrlDown_CtrlUp_Scenario(e);
            }
            else if (ModifierKeys == Keys.Control && e.KeyCode == Keys.A)
            {
                e.SuppressKeyPress = true;
                selectAllRows();
            }
            //shift handling
            else if ((e.Shift && e.KeyCode == Keys.Up) || (e.Shift && e.KeyCode == Keys.Down))
            {
                e.SuppressKeyPress = true;
                // Shift+arrow works only on an unbroken run; anything else leaves the selection as
                // it is.
                if (!plSelConsistent())
                    return;
                if (canMoveFrom(playList.CurrentRow.Index, e.KeyCode))
                {
                    int step = 2;
                    if (e.KeyCode == Keys.Down)
                        step = 1;
                    if (e.KeyCode == Keys.Up)
                        step = -1;
                    switch (step)
                    {
                        case 1:
                        case -1:
                            {
                                // Grows or shrinks the run at the current row. Selected {5,6,7}
                                // with current 7: Shift+Down finds row 8 unselected and adds it,
                                // giving {5,6,7,8}; Shift+Up finds row 6 already selected, so row
                                // 7 is deselected and row 6 becomes current, giving {5,6}.
                                if (playList.Rows[playList.CurrentRow.Index + step].Selected == false)
                                {

                                    alterOneRowSelection("add", playList.CurrentRow.Index + step);
                                }
                                else
                                {
                                    playList.Rows[playList.CurrentRow.Index].Selected = false;
                                    alterOneRowSelection("remove", playList.CurrentRow.Index + step);
                                }
                                break;
                            }
                    }
                }
            }
            else if (e.KeyData == Keys.Return)
            {
                e.SuppressKeyPress = true;
                // enterPressed stays true until KeyUp, so a held Return starts playback only once;
                // playback starts only with exactly one selected row and an idle main worker.
                if (!MainWindow.enterPressed)
                {
                    MainWindow.enterPressed = true;
                    if (playList.SelectedRows.Count == 1 && !MainBgWorker.mainBgWorker.IsBusy)
                    {
                        MainWindow.MW.BeginInvoke(new Action(() =>
                        {
                            MainBgWorker.mainBgWorker.RunWorkerAsync("playenter");
                        }));
                    }
                }
            }
            else if (e.KeyData == Keys.Escape)
            {
                e.SuppressKeyPress = true;
                leavePlayList();
            }
            else if (e.KeyData == Keys.Delete)
            {
                if (!playlistBgWkr.IsBusy)
                    MainWindow.MW.BeginInvoke(new Action(() =>
                    {
                        playlistBgWkr.RunWorkerAsync(new object[] { "delete", sender, e });
                    }));
            }
            else if (e.KeyData == Keys.F2)
            {
                // The tag editor opens for any row except the one playing.
                if (playList.CurrentRow.Index != findRowIndex(Player.currentlyPlaying))
                    TagEditWindow.openTagEditWin();
            }
            else if (e.KeyData == Keys.Apps)
            {
                // The context-menu key builds the menu for the current row, centres it across the
                // grid and vertically on the current song cell.
                PlMenu.plMenu = new PlMenu(PlMenu.getPlMenuItemsToDisable(playList.CurrentRow.Index));
                Point playListLoc = playList.PointToScreen(new Point(0, 0));
                Rectangle cell = playList.GetCellDisplayRectangle(3, playList.CurrentRow.Index, false);
                Point cellPoint = playList.PointToScreen(new Point(cell.X, cell.Y));
                PlMenu.plMenu.Show(((playListLoc.X + playList.Width / 2) - (PlMenu.plMenu.Width / 2)), (cellPoint.Y - PlMenu.plMenu.Height / 2));
            }
        }
        /// <summary>
        /// Same guard as KeyDown. Releasing an arrow or page key re-enables the wheel if the mouse
        /// is over a list longer than one page, and releasing an arrow ends a Ctrl+arrow grab
        /// unless a reorder is still running.
        /// </summary>
        public static void playList_KeyUp(object sender, KeyEventArgs e)
        {
            if (PlScroll.plScrollGrabbed || TrackBar.grabbed || mySelectedRows.Count == 0 || PlayerControlButton.plCtrlBtnState != string.Empty
                || MainWindow.UI_Blocked || Program.settings[(int)DictKeys.WinShown] == false)
            {
                e.SuppressKeyPress = true;
                return;
            }
            if (e.KeyCode == Keys.A)
            {
                // After Ctrl+A selects every row, the current row's index is moved to the end of
                // mySelectedRows again.
                if (mySelectedRows.Count == playList.Rows.Count)
                {
                    mySelectedRows.Remove(playList.CurrentRow.Index);
                    mySelectedRows.Add(playList.CurrentRow.Index);
                }
            }
            else if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up)
            {
                if (mouseOverPlaylist == true && playList.Rows.Count > maxRowsVisible)
                    canScroll = true;
                if (!playlistBgWkr.IsBusy)
                    rowGrabbed = -1;
            }
            else if (e.KeyData == Keys.Next || e.KeyData == Keys.Prior)
            {
                if (mouseOverPlaylist == true && playList.Rows.Count > maxRowsVisible)
                    canScroll = true;
            }
            else if (e.KeyCode == Keys.Return)
            {
                MainWindow.enterPressed = false;
            }
        }
        protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
        {
            // Set before the guard, so the wheel stays blocked for any press until mouse up.
            Playlist.plMousePressed = true;
            if (PlayerControlButton.plCtrlBtnState != string.Empty || MainWindow.UI_Blocked)
            {
                return;
            }
            if (e.Button == MouseButtons.Left)
            {
                // Pressing an unselected row selects it normally through the base handler.
                // Pressing a selected row skips the base handler, so the selection stays and the
                // row is grabbed for dragging.
                if ((ModifierKeys == Keys.None) && !playList.Rows[e.RowIndex].Selected)
                {
                    base.OnCellMouseDown(e);
                }
                else if ((ModifierKeys == Keys.None) && playList.Rows[e.RowIndex].Selected)
                {
                    rowGrabbed = e.RowIndex;
                }
                else if (ModifierKeys == Keys.Control)
                {
                    // After a Ctrl-click has deselected the current row, the last index in
                    // mySelectedRows becomes current; if nothing is left selected, there is no
                    // current cell.
                    base.OnCellMouseDown(e);
                    if (mySelectedRows.Count > 0 && playList.CurrentRow.Selected == false)
                    {
                        alterOneRowSelection("remove", mySelectedRows.Last());
                    }
                    else if (mySelectedRows.Count == 0)
                        playList.CurrentCell = null;
                }
                else if (ModifierKeys == Keys.Shift)
                {
                    base.OnCellMouseDown(e);
                    if (playList.SelectedRows.Count > 0)
                    {
                        // When the current row is the last entry of SelectedRows and the first
                        // entry has a higher index, mySelectedRows is reversed on the worker;
                        // otherwise it is sorted ascending.
                        if (playList.CurrentRow.Index == playList.SelectedRows[playList.SelectedRows.Count - 1].Index && playList.SelectedRows[0].Index > playList.SelectedRows[playList.SelectedRows.Count - 1].Index)
                        {
                            if (!playlistBgWkr.IsBusy)
                                playlistBgWkr.RunWorkerAsync(new object[] { "reverse" });
                        }
                        else
                        {
                            mySelectedRows.Sort();
                        }
                    }
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                if ((ModifierKeys == Keys.None) && !playList.Rows[e.RowIndex].Selected)
                {
                    // A right press on an unselected row is passed to the base handler as a left
                    // press, so the row gets selected before the context menu is built for it.
                    base.OnCellMouseDown(new DataGridViewCellMouseEventArgs(e.ColumnIndex, e.RowIndex, e.Location.X, e.Location.Y, new MouseEventArgs(MouseButtons.Left, e.Clicks, e.X, e.Y, e.Delta)));
                }
                else if ((ModifierKeys == Keys.None) && playList.Rows[e.RowIndex].Selected)
                {
                    rowGrabbed = e.RowIndex;
                }
                PlMenu.plMenu = new PlMenu(PlMenu.getPlMenuItemsToDisable(e.RowIndex));
            }
        }
        protected override void OnCellMouseEnter(DataGridViewCellEventArgs e)
        {
            if (MainWindow.UI_Blocked) { return; }
            mouseOverPlaylist = true;
            if (autoScrolling)
            { 
                // A drag in autoScrolling mode stops once the mouse comes back to the grabbed row
                // or behind it, for example entering row 15 while moving down with row 17 grabbed.
                if ((offset == 1 && e.RowIndex <= rowGrabbed) || (offset == -1 && e.RowIndex >= rowGrabbed))
                {
                    Console.WriteLine("autoscrolling set to false");
                    autoScrolling = false;
                    return;
                }
            }
            // Dragging a grabbed selection onto another row starts a reorder toward that row,
            // provided the worker is idle, the selection's front row is visible and the whole
            // block stays inside the list.
            if (rowGrabbed != -1 && e.RowIndex != rowGrabbed && !playlistBgWkr.IsBusy)
            {
                if (frontRowOnCurrentPage(rowGrabbed, e.RowIndex) && canMoveSelection(rowGrabbed, e.RowIndex))
                {
                    MainWindow.MW.BeginInvoke(new Action(() =>
                    {
                        playlistBgWkr.RunWorkerAsync(new object[] { "reorder", e, "fixOffset" });
                    }));
                }
            }
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            Playlist.plMousePressed = false;
            if (MainWindow.UI_Blocked) { return; }
            if (!playlistBgWkr.IsBusy)
            {
                // Dropping a drag on a row other than the current one makes the grabbed row
                // current, re-selects the stored rows that the current-cell change may have
                // cleared, and moves the grabbed row to the end of mySelectedRows.
                if (rowGrabbed != -1 && rowGrabbed != playList.CurrentRow.Index)
                {
                    playList.CurrentCell = playList.Rows[rowGrabbed].Cells[3];
                    for (int i = 0; i < mySelectedRows.Count; i++)
                        playList.Rows[mySelectedRows[i]].Selected = true;
                    mySelectedRows.Remove(rowGrabbed);
                    mySelectedRows.Add(rowGrabbed);
                }
                // While the worker is still busy the grab is kept; the completion handler then
                // ends it once the mouse is up.
                rowGrabbed = -1;
            }
            base.OnMouseUp(e);
        }
        public static void playList_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (PlayerControlButton.plCtrlBtnState != string.Empty || MainWindow.UI_Blocked)
            {
                return;
            }
            if (!MainBgWorker.mainBgWorker.IsBusy)
            {
                // A double-click inside a multi-row selection reduces it to the clicked row. If
                // focusOnPlayList did not select it, because the playlist is hidden, the current
                // row is added by hand so playback has a row.
                if (mySelectedRows.Count > 1)
                {
                    mySelectedRows.Clear();
                    focusOnPlayList(e.RowIndex);
                    if (mySelectedRows.Count == 0)
                        mySelectedRows.Add(playList.CurrentRow.Index);
                }
                MainWindow.MW.BeginInvoke(new Action(() =>
                {
                    MainBgWorker.mainBgWorker.RunWorkerAsync("playdoubleclick");
                }));
            }
        }
        public static void playList_Scroll(object sender, ScrollEventArgs e)
        {
            // The external scroll control follows the grid unless it is being dragged itself or
            // selectAllRows has blocked updates.
            if (!PlScroll.plScrollGrabbed && !PlScroll.blockPlScrollUpdate)
                PlScroll.updatePlScroll(0, PlScroll.calcAfterScrollProperButtonPos(playList.Rows.Count, MainWindow.MW.scrollButton.Height));
        }
        public static void playList_MouseWheel(object sender, MouseEventArgs e)
        {
            // Scrolls only when the mouse is over a list longer than one page, no button is
            // pressed on the list or the scroll control, no player control button is active and
            // the UI is not blocked.
            if (PlayerControlButton.plCtrlBtnState == string.Empty && !MainWindow.UI_Blocked && !plMousePressed && !PlScroll.plScrollGrabbed && canScroll && playList.Rows.Count > maxRowsVisible)
            {
                if (e.Delta > 0)
                {
                    // A notch up from first row 3 cannot go back 5 rows, so the page goes to row
                    // 0.
                    if (playList.FirstDisplayedScrollingRowIndex >= rowsMovedOnMouseWheel)
                        playList.FirstDisplayedScrollingRowIndex -= rowsMovedOnMouseWheel;
                    else
                        playList.FirstDisplayedScrollingRowIndex = 0;
                }
                else if (e.Delta < 0)
                {
                    // With 30 rows, a notch down from first row 24 gives 29 - 5 = 24, so it moves
                    // to 29; from 26 the limit is passed and the last row index, 29, is requested.
                    if (playList.FirstDisplayedScrollingRowIndex <= playList.Rows.Count - 1 - rowsMovedOnMouseWheel)
                        playList.FirstDisplayedScrollingRowIndex += rowsMovedOnMouseWheel;
                    else
                        playList.FirstDisplayedScrollingRowIndex = playList.Rows.Count - 1;
                }
            }
        }
        #endregion
    }
}
