/*
 * Declares what a hosted module may ask of the shell window around it. It covers closing the
 * window, reading or setting its caption and checking its dialog, visibility and message state. It
 * also covers showing or clearing a user message, launching another module, building context-menu
 * items, turning a reject reason into text and opening the multi-leg order approval dialog.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Dalneza.FrontEnd.ClientStation.Menu;
using Dalneza.FrontEnd.ClientStation.Statistics;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Module
{
    /// <summary>
    /// Reduce FT plugin API to just the Dalneza.FrontEnd.ClientStation.IFramework surface that 3rd party modules can access.
    /// </summary>
    [SuppressMessage("ReSharper", "CommentTypo")]
    [SuppressMessage("ReSharper", "UnusedMemberInSuper.Global")]
    public interface IModuleShell
    {
        void Close();
        string GetCaption();
        bool IsDialog();
        bool IsShowingMessage();
        bool IsVisible();
        /// <summary>
        /// The statistics context defaults to null, so a caller may launch a module without passing
        /// one.
        /// </summary>
        IModule LaunchModule(string moduleName, ModuleParameters moduleParameters, LaunchState launchState, IStatisticsContext stats = null);
        IStatisticsContext ModuleStatistics { get; }
        string ModuleDisplayName { get; }
        void SetCaption(string caption);
        void ClearMessage();
        void ShowMessage(string message, UserMessageType messageType);
        IEnumerable<IMenuItem<ModuleItem>> GetModuleItemsForContextMenu(ModuleParameters parameters);
        string GetRejectReasonText(RejectReason reason);
        void ShowOrderApprovalDialog(ApproveMultiLegOrderEventArgs eventArgs);
        void UpdateViewSizeProperties();
    }
}
