/*
 * Shared builders for the chart's small settings dialogs: a colour-picking button, a dash-style
 * combo, and the OK/Cancel row that also fixes the form's border and position. Add reads
 * ClientSize, so each dialog sets its size first and calls Add last.
 */
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules.SettingsPages.Dialogs
{
    /// <summary>
    /// The OK and Cancel buttons at the bottom right of the chart's small settings dialogs.
    /// </summary>
    internal static class DialogButtons
    {
        public static void Add(Form form)
        {
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Width = 70 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Width = 70 };
            // Positions are taken from the current ClientSize. For example, at 240×150 Cancel sits
            // at (160,118) and OK at (80,118).
            cancel.Location = new System.Drawing.Point(form.ClientSize.Width - 80, form.ClientSize.Height - 32);
            ok.Location = new System.Drawing.Point(cancel.Left - 80, cancel.Top);
            form.Controls.Add(ok);
            form.Controls.Add(cancel);
            // Enter and Esc trigger these buttons, and their DialogResult values close a modal
            // dialog with OK or Cancel.
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterParent;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
        }

        /// <summary>A combo of the dash styles, showing <paramref name="style"/>.</summary>
        public static ComboBox DashStyles(System.Drawing.Drawing2D.DashStyle style, int top)
        {
            ComboBox combo = new ComboBox { Left = 12, Top = top, Width = 120, DropDownStyle = ComboBoxStyle.DropDownList };
            // GetValues yields boxed DashStyle values, Custom included, so the boxed style below
            // matches one by value equality.
            foreach (object value in System.Enum.GetValues(typeof(System.Drawing.Drawing2D.DashStyle)))
            {
                combo.Items.Add(value);
            }
            combo.SelectedItem = style;
            return combo;
        }

        /// <summary>A button showing a colour; a click picks another.</summary>
        public static Button ColorButton(System.Drawing.Color color, int top)
        {
            Button button = new Button { Left = 12, Top = top, Width = 120, BackColor = color, Text = "Color..." };
            button.Click += delegate
            {
                // The picker starts at the current colour, and the dialog is disposed after each
                // use.
                using (ColorDialog dialog = new ColorDialog { Color = button.BackColor })
                {
                    // On Cancel the button keeps its old colour.
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        button.BackColor = dialog.Color;
                    }
                }
            };
            return button;
        }
    }
}
