/*
 * Sets a control's non-public DoubleBuffered property through reflection, then recurses into every
 * child control.
 */
using System.Windows.Forms;

namespace evdelix
{
    public static class ExtensionMethods
    {
        public static void doubleBuffering(Control control, bool setting)
        {
            var type = control.GetType();
            var prop = type.GetProperty("DoubleBuffered",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            prop.SetValue(control, setting, null);
            // Child controls always receive true, whatever setting was passed.
            foreach (Control child in control.Controls)
                doubleBuffering(child, true);
        }
    }
}
