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
    }
}
