namespace Dalneza.FrontEnd.ClientStation.Keybindings
{
    using System.Windows.Forms;

    /// <summary>
    /// A class helper for classifying key types. 
    /// </summary>
    public static class KeyCodeHelper
    {
        /// <summary>
        /// Determines whether a specific key is a key dangerous for trading.
        /// </summary>
        /// <param name="keyCode">The key code.</param>
        /// <param name="modifierKeys">The modifier keys flags.</param>
        /// <returns>
        /// True if key is danger; otherwise, false.
        /// </returns>
        public static bool IsDangerousKey(int keyCode, Keys modifierKeys)
        {
            bool result = false;
            // Only Control held alone counts; Ctrl+Shift+N or Alt+N fail this equality test and
            // are never flagged.
            if (modifierKeys == Keys.Control)
            {
                var key = (Keys)keyCode;
                switch (key)
                {
                    // Any other key code, or no modifier, falls through and leaves the result
                    // false.
                    case Keys.N:
                    case Keys.O:
                    case Keys.L:
                        result = true;
                        break;
                }
            }

            return result;
        }
    }
}
