/*
 * Tracks the drag of a button along one of two vertical bars, the playlist scroll bar ("plscroll")
 * and the volume bar ("volume"), in shared static fields. A mouse-down handler first copies the
 * bar height, button height and button top from the main window and records where the pointer
 * holds the button. The matching move handler then turns each later pointer position into a new
 * button top, clamped to the bar. The result is left in mutableButtonCoor for the caller to apply;
 * nothing here moves a control.
 */
namespace evdelix
{
    using System.Windows.Forms;

    internal static class BarMovement
    {
        public static int fixedButtonCoor = 0;

        public static int barLength = -1;

        public static int buttonLength = -1;

        /// <summary>
        /// Proposed top of the button in bar coordinates. After fixButtonPos it lies between 0 and
        /// barLength - buttonLength.
        /// </summary>
        public static int mutableButtonCoor = -1;

        private static int clickImpCoor = -1;

        /// <summary>
        /// Distance from the button top to the pointer at grab time. Subtracting it while dragging
        /// keeps the button from jumping under the cursor.
        /// </summary>
        public static int mouseImpCoor = -1;

        /// <summary>
        /// Clamps mutableButtonCoor into the bar. With barLength 100 and buttonLength 20, 95
        /// becomes 80 and -3 becomes 0.
        /// </summary>
        public static void fixButtonPos()
        {
            if (mutableButtonCoor < 0)
            {
                mutableButtonCoor = 0;
            }
            else if (mutableButtonCoor > (barLength - buttonLength))
            {
                mutableButtonCoor = barLength - buttonLength;
            }
        }

        public static void buttonMouseDown(string barName, object sender, MouseEventArgs e)
        {
            // Any other barName leaves the lengths and position from the previous drag in place.
            if (barName == "plscroll")
            {
                barLength = MainWindow.MW.scrollBar.Height;
                buttonLength = MainWindow.MW.scrollButton.Height;

                mutableButtonCoor = MainWindow.MW.scrollButton.Location.Y;
            }
            else if (barName == "volume")
            {
                barLength = MainWindow.MW.volumeBar.Height;
                buttonLength = MainWindow.MW.volumeButton.Height;

                mutableButtonCoor = MainWindow.MW.volumeButton.Location.Y;
            }

            // Remembered as the grab offset that buttonMouseMove subtracts from later pointer
            // positions.
            mouseImpCoor = e.Location.Y;
        }

        public static void buttonMouseMove(string barName, object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (barName == "plscroll")
                {
                    // Adds the pointer's shift since the grab (e.Location.Y minus mouseImpCoor) to
                    // the button's current top, then clamps.
                    mutableButtonCoor = MainWindow.MW.scrollButton.Location.Y + (e.Location.Y - mouseImpCoor);
                    fixButtonPos();
                }
                else if (barName == "volume")
                {
                    mutableButtonCoor = MainWindow.MW.volumeButton.Location.Y + (e.Location.Y - mouseImpCoor);
                    fixButtonPos();
                }
            }
        }

        public static void barMouseDown(string barName, object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The click position along the bar. It is used only when it lies within
                // 0..barLength-1; other clicks leave the button where it was.
                clickImpCoor = e.Location.Y;

                if (barName == "plscroll")
                {
                    barLength = MainWindow.MW.scrollBar.Height;
                    buttonLength = MainWindow.MW.scrollButton.Height;

                    mutableButtonCoor = MainWindow.MW.scrollButton.Location.Y;
                }
                else if (barName == "volume")
                {
                    barLength = MainWindow.MW.volumeBar.Height;
                    buttonLength = MainWindow.MW.volumeButton.Height;

                    mutableButtonCoor = MainWindow.MW.volumeButton.Location.Y;
                }

                // Three zones decide where the button goes. With barLength 100 and buttonLength
                // 20, a click at 5 puts the button at 0 with offset 5. A click at 95 puts it at 80
                // with offset 15, since 80 + 15 = 95. A click at 50 centres it at 40 with offset
                // 10.
                if (clickImpCoor >= 0 && clickImpCoor <= (barLength - 1))
                {
                    if (clickImpCoor <= (buttonLength / 2))
                    {
                        mutableButtonCoor = 0;
                        mouseImpCoor = clickImpCoor;
                    }
                    else if (clickImpCoor >= barLength - (buttonLength / 2))
                    {
                        mutableButtonCoor = barLength - buttonLength;
                        // Chosen so that the button top plus this offset equals the click
                        // position, which keeps the pointer on the same spot of the button while
                        // it sits at the bottom end.
                        mouseImpCoor = buttonLength - (barLength - clickImpCoor);
                    }
                    else
                    {
                        mutableButtonCoor = clickImpCoor - (buttonLength / 2);
                        mouseImpCoor = buttonLength / 2;
                    }
                }
            }
        }

        public static void barMouseMove(string barName, object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Here the pointer position is taken as the bar position directly, so subtracting
                // the grab offset gives the button top.
                mutableButtonCoor = e.Location.Y - mouseImpCoor;
                fixButtonPos();
            }
        }
    }
}
