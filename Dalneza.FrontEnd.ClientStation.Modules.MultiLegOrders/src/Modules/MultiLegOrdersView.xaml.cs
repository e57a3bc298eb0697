using System.Windows;
using System.Windows.Input;
using Dalneza.FrontEnd.ClientStation.Module;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// The combination order ticket's view, bound to its MultiLegOrdersViewModel.
    /// </summary>
    public partial class MultiLegOrdersView : IModuleView
    {
        public MultiLegOrdersView()
        {
            InitializeComponent();
        }

        public ModuleSize ModuleMinimumSize
        {
            get { return new ModuleSize(500, 200); }
        }

        public ModuleSize ModulePreferredSize
        {
            get { return new ModuleSize(620, 300); }
        }

        public bool ModuleResizable
        {
            get { return true; }
        }

        /// <summary>
        /// Offers the drop where the view model's DropCommand takes the dragged instruments.
        /// </summary>
        private void View_DragOver(object sender, DragEventArgs e)
        {
            ICommand drop = ((IMultiLegOrdersViewModel)DataContext).DropCommand;
            e.Effects = drop.CanExecute(e.Data) ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// Hands the dropped data to the view model's DropCommand, which sets the instrument (a new leg).
        /// </summary>
        private void View_Drop(object sender, DragEventArgs e)
        {
            ICommand drop = ((IMultiLegOrdersViewModel)DataContext).DropCommand;
            if (drop.CanExecute(e.Data))
            {
                drop.Execute(e.Data);
            }
        }
    }
}
