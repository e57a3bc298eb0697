using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// Shows the name and size of a font with a button that opens the font dialog to choose
    /// another one.
    /// </summary>
    [DefaultEvent("SelectedFontChanged")]
    public class FontPicker : UserControl
    {
        private readonly TextBox _fontText;
        private readonly Button _browseButton;
        private Font _selectedFont;

        public event EventHandler SelectedFontChanged;

        public FontPicker()
        {
            _fontText = new TextBox();
            _browseButton = new Button();
            SuspendLayout();

            _fontText.Dock = DockStyle.Fill;
            _fontText.ReadOnly = true;
            _fontText.TabStop = false;

            _browseButton.Dock = DockStyle.Right;
            _browseButton.Text = "...";
            _browseButton.Width = 26;
            _browseButton.Click += BrowseButton_Click;

            Controls.Add(_fontText);
            Controls.Add(_browseButton);
            Size = new Size(200, 21);
            ResumeLayout(false);
        }

        /// <summary>
        /// The chosen font; null until one is chosen. Setting it does not raise
        /// SelectedFontChanged, only a choice in the dialog does.
        /// </summary>
        [DefaultValue(null)]
        public Font SelectedFont
        {
            get { return _selectedFont; }
            set
            {
                _selectedFont = value;
                _fontText.Text = value == null ? string.Empty : String.Format("{0}, {1}pt", value.Name, value.SizeInPoints);
            }
        }

        private void BrowseButton_Click(object sender, EventArgs e)
        {
            using (FontDialog dialog = new FontDialog())
            {
                dialog.Font = _selectedFont ?? Font;
                dialog.ShowEffects = false;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    SelectedFont = dialog.Font;
                    SelectedFontChanged.SafeInvoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
