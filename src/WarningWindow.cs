/*
 * Builds a fixed-layout modal message box in code: a self-sizing label, an OK button centred under
 * it, and a window sized from the label's preferred size.
 */
using System.Drawing;
using System.Windows.Forms;

namespace evdelix
{
    /// <summary>
    /// Small modal window that shows a message; Escape or its button closes it.
    /// </summary>
    public class WarningWindow : Form
    {
        public WarningWindow(string title, string message)
        {
            Label text = new Label();
            text.AutoSize = true;
            text.Font = new Font("Tahoma", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 238);
            text.Location = new Point(20, 20);
            text.Text = message;
            Button close = new Button();
            close.BackColor = MainWindow.lightBlue;
            close.Cursor = Cursors.Hand;
            // Setting DialogResult makes a click on the button end ShowDialog without any click
            // handler.
            close.DialogResult = DialogResult.OK;
            close.FlatAppearance.BorderSize = 0;
            close.FlatStyle = FlatStyle.Flat;
            close.Size = new Size(75, 25);
            close.Text = "OK";
            Controls.Add(text);
            Controls.Add(close);
            BackColor = Color.White;
            // The width adds 20 px margins on each side of the label, and the height adds 80. A
            // 300×40 label gives a 340×120 client area, and the 25 px button, placed 40 px above
            // the bottom, ends 15 px above the edge.
            ClientSize = new Size(text.PreferredWidth + 40, text.PreferredHeight + 80);
            close.Location = new Point((ClientSize.Width - close.Width) / 2, ClientSize.Height - 40);
            ForeColor = Color.Black;
            FormBorderStyle = FormBorderStyle.Fixed3D;
            // Key events reach the form before the focused button, so the Escape handler added
            // below runs even while the button has focus.
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = title;
            KeyDown += new KeyEventHandler(Program.closingOtherWindowsWithEscape);
        }

        public static void showWarningWindow(string message)
        {
            using (WarningWindow window = new WarningWindow("Warning", message)) { window.ShowDialog(MainWindow.MW); }
        }
    }
}
