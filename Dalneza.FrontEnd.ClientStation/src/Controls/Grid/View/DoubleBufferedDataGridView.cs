using System;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// The DataGridView inside a GridView. Double buffering can be switched off for the length of
    /// one mouse press (column dragging paints badly with it), and the focus cues are shown or
    /// hidden by the grid: keyboard navigation shows them, mouse presses hide them.
    /// </summary>
    public class DoubleBufferedDataGridView : DataGridView
    {
        private bool _doubleBufferedDefault;
        private bool? _showFocusCues;

        /// <summary>
        /// The double buffering the grid returns to after an override.
        /// </summary>
        public bool DoubleBufferedDefault
        {
            get { return _doubleBufferedDefault; }
            set
            {
                _doubleBufferedDefault = value;
                DoubleBuffered = value;
            }
        }

        /// <summary>
        /// Sets double buffering until the mouse button is released.
        /// </summary>
        public void OverrideDoubleBufferTo(bool doubleBuffered)
        {
            DoubleBuffered = doubleBuffered;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            DoubleBuffered = _doubleBufferedDefault;
        }

        /// <summary>
        /// Raised with each data object built for the clipboard, so listeners can add formats.
        /// </summary>
        public event EventHandler<ClipboardDataConstructedArgs> ClipboardDataConstructed;

        public override DataObject GetClipboardContent()
        {
            DataObject dataObject = base.GetClipboardContent();
            if (dataObject != null)
            {
                ClipboardDataConstructed.SafeInvoke(this, new ClipboardDataConstructedArgs(dataObject));
            }
            return dataObject;
        }

        public new ScrollBar HorizontalScrollBar
        {
            get { return base.HorizontalScrollBar; }
        }

        public new ScrollBar VerticalScrollBar
        {
            get { return base.VerticalScrollBar; }
        }

        protected override bool ShowFocusCues
        {
            get { return _showFocusCues ?? base.ShowFocusCues; }
        }

        public bool ShowFocusCuesPublic
        {
            get { return ShowFocusCues; }
        }

        public void SetFocusCuesVisible()
        {
            SetFocusCues(true);
        }

        public void SetFocusCuesInvisible()
        {
            SetFocusCues(false);
        }

        private void SetFocusCues(bool visible)
        {
            if (_showFocusCues != visible)
            {
                _showFocusCues = visible;
                Invalidate();
            }
        }
    }
}
