/*
 * Flags for which inputs select an up-down's text. The combined names are unions, for example All
 * = 1 | 2 | 4 = 7.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    [Flags]
    public enum UpDownSelectionMode
    {
        None = 0,
        Focus = 1,
        ShortcutKeys = 2,
        ButtonsKeys = 4,
        FocusAndShortcutKeys = Focus | ShortcutKeys,
        FocusAndButtonKeys = Focus | ButtonsKeys,
        ShortcutAndButtonKeys = ShortcutKeys | ButtonsKeys,
        All = Focus | ShortcutKeys | ButtonsKeys
    }
}
