using System.Drawing;
using System.Windows.Forms;

namespace evdelix
{
    /// <summary>
    /// Flat button of TagEditWindow. Its name, "saveButton" or "cancelButton", sets its text and
    /// its place under the two text boxes.
    /// </summary>
    public class TagEditButton : Button
    {
        public TagEditButton(string name)
        {
            Name = name;
            Text = name == "saveButton" ? "Save" : "Cancel";
            Location = new Point(name == "saveButton" ? 6 : 105, 63);
            Size = new Size(92, 28);
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            Cursor = Cursors.Hand;
            TabStop = false;
        }
    }
}
