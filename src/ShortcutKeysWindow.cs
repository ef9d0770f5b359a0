/*
 * Shows the program's key list in a modal dialog by handing a fixed text to the WarningWindow
 * layout, which sizes the window to the label and closes on Escape or its button.
 */
namespace evdelix
{
    /// <summary>
    /// Modal window listing the keys that the main window and the playlist handle.
    /// </summary>
    public class ShortcutKeysWindow : WarningWindow
    {
        /// <summary>
        /// Lines break only at the newline characters, and the runs of spaces set the gaps. The
        /// label sizes itself, so the window width follows the longest line.
        /// </summary>
        private static readonly string keysText =
            "Z  previous track          X  play / pause          C  stop          V  next track\n" +
            "B  add files          N  add folder          M  mute          S  shuffle          R  repeat\n\n" +
            "Left / Right  move in the playing song\n" +
            "Up / Down with the pointer over the volume bar, or the wheel there  volume\n" +
            "Tab  keyboard to the playlist\n\n" +
            "In the playlist:\n" +
            "Up / Down  select the previous / next row          Shift + Up / Down  widen the selection\n" +
            "Ctrl + Up / Down  move the selected rows          Ctrl + A  select all\n" +
            "Page Up / Page Down  scroll          Escape  clear the selection\n" +
            "Enter  play the selected row          Delete  delete the selected rows\n" +
            "F2  rename          Menu key  playlist menu\n\n" +
            "F5 / F6 / F7 / F8  window, program, playlist and list state on the console";

        private ShortcutKeysWindow() : base("Shortcut keys", keysText) { }

        public static void showWindow()
        {
            // The main window owns the dialog, so it opens centred over it; the using block
            // disposes the form once the modal loop returns.
            using (ShortcutKeysWindow window = new ShortcutKeysWindow()) { window.ShowDialog(MainWindow.MW); }
        }
    }
}
