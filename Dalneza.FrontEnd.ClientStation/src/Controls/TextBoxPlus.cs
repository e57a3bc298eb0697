using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// Text box that can select its text when it receives the focus, including focus given by a
    /// mouse click, which would otherwise place the caret. A SelectionRequired handler may make its
    /// own selection instead of selecting all.
    /// </summary>
    public class TextBoxPlus : TextBox
    {
        private bool _selectOnMouseUp;

        /// <summary>
        /// Raised when the text is to be selected on focus; setting Handled skips SelectAll.
        /// </summary>
        public event EventHandler<HandledEventArgs> SelectionRequired;

        [DefaultValue(false)]
        public bool SelectOnFocus { get; set; }

        /// <summary>
        /// Takes over the look, place and text of another text box, so this one can stand in for
        /// it.
        /// </summary>
        public void Clone(TextBox textBox)
        {
            Anchor = textBox.Anchor;
            BackColor = textBox.BackColor;
            BorderStyle = textBox.BorderStyle;
            Dock = textBox.Dock;
            Font = textBox.Font;
            ForeColor = textBox.ForeColor;
            ImeMode = textBox.ImeMode;
            Location = textBox.Location;
            Margin = textBox.Margin;
            MaxLength = textBox.MaxLength;
            ReadOnly = textBox.ReadOnly;
            RightToLeft = textBox.RightToLeft;
            Size = textBox.Size;
            TabIndex = textBox.TabIndex;
            TabStop = textBox.TabStop;
            Text = textBox.Text;
            TextAlign = textBox.TextAlign;
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            if (SelectOnFocus)
            {
                SelectText();
                // A click that gives the focus places the caret on mouse up, so the selection is
                // made again then.
                _selectOnMouseUp = MouseButtons != MouseButtons.None;
            }
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            base.OnMouseUp(mevent);
            if (_selectOnMouseUp)
            {
                _selectOnMouseUp = false;
                // A drag that selected text keeps the user's selection.
                if (SelectionLength == 0)
                {
                    SelectText();
                }
            }
        }

        private void SelectText()
        {
            HandledEventArgs args = new HandledEventArgs();
            SelectionRequired.SafeInvoke(this, args);
            if (!args.Handled)
            {
                SelectAll();
            }
        }
    }
}
