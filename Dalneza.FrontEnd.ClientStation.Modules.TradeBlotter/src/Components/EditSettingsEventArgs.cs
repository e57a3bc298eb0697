/*
 * Carries column settings and a start page to a settings-editor handler and back. The handler
 * reports its outcome in EditorDialogResult and may replace ColumnSettings, while the start page
 * stays fixed after construction.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    public class EditSettingsEventArgs : EventArgs
    {
        public DialogResult EditorDialogResult { get; set; }

        public string SettingsStartPage { get; private set; }

        public IEnumerable<IGridViewColumnState> ColumnSettings { get; set; }

        public EditSettingsEventArgs(string settingsStartPage, IEnumerable<IGridViewColumnState> columnSettings)
        {
            ColumnSettings = columnSettings;
            EditorDialogResult = DialogResult.None;
            SettingsStartPage = settingsStartPage;
        }
    }
}
