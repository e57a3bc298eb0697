/*
 * Describes one command button for a command column: its name, tooltip text and three icons. The
 * getters fall back to the normal icon when the rollover or disabled icon is not set.
 */
using System.Drawing;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public class GridViewCommand
    {
        private string _commandName;
        private Image _icon;
        private Image _rolloverIcon;
        private Image _disabledIcon;
        private string _tooltipText;

        public Image Icon
        {
            get { return _icon; }
            set { _icon = value; }
        }

        public Image RolloverIcon
        {
            get { return _rolloverIcon; }
            set { _rolloverIcon = value; }
        }

        public Image DisabledIcon
        {
            get { return _disabledIcon; }
            set { _disabledIcon = value; }
        }

        public string CommandName
        {
            get { return _commandName; }
            set { _commandName = value; }
        }

        public string TooltipText
        {
            get { return _tooltipText; }
            set { _tooltipText = value; }
        }

        /// <summary>
        /// Used when painting the enabled command under the mouse. It gives Icon when no rollover
        /// icon is set, and null only if both are unset.
        /// </summary>
        internal Image GetRolloverIcon()
        {
            return _rolloverIcon ?? _icon;
        }

        /// <summary>
        /// Used when painting a command that cannot be invoked for the row. It gives Icon when no
        /// disabled icon is set.
        /// </summary>
        internal Image GetDisabledIcon()
        {
            return _disabledIcon ?? _icon;
        }
    }
}
