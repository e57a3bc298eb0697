using System.Collections;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Binds a combo box to a list of items and its selected item to a property of a view model.
    /// </summary>
    internal static class ComboBoxBindingHelper
    {
        public static void CreateComboBoxBindings(ComboBox comboBox, IList items, string displayMember, string valueMember, object dataSource, string dataMember)
        {
            comboBox.DataSource = items;
            comboBox.DisplayMember = displayMember;
            comboBox.ValueMember = valueMember;
            comboBox.DataBindings.Add("SelectedItem", dataSource, dataMember, false, DataSourceUpdateMode.OnPropertyChanged);
        }
    }
}
