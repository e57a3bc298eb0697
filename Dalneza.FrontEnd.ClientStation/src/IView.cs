using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Module;
using Dalneza.FrontEnd.ClientStation.Statistics;
using Dalneza.FrontEnd.ClientStation.Types;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Menus;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Defines a view of content in Client Station or a subset thereof, such as a module or another unit of graphical content.
    /// </summary>
    public interface IView
    {
        /// <summary>
        /// Provides the unique whole-number identifier for this view instance
        /// </summary>
        int ViewID { get; }

        /// <summary>
        /// Gets the dynamically assigned id of the plugin (to 
        /// track the plugin through different tab states)
        /// </summary>
        string GetModuleInstanceId(IModule module);

        /// <summary>
        /// Get the module object from an internal plugin instance id.
        /// </summary>
        IModule FindModule(string moduleInstanceId);

        /// <summary>
        /// Returns true if the module is hosted on this view.
        /// </summary>
        /// <param name="module"></param>
        bool IsModuleOnThisView(IModule module);
        /// <summary>
        /// Update the module linking button in the title bar according to the current state of the module.
        /// </summary>
        /// <param name="module"></param>
        void UpdateModuleLinkingCaptionButton(IModule module);
    }
}
