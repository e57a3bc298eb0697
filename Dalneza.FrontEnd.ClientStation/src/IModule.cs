using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Module;
using Dalneza.FrontEnd.ClientStation.Statistics;
using Dalneza.FrontEnd.ClientStation.Types;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Main interface of a module, or in other words, a subview of Client Station
    /// </summary>
    public interface IModule
    {
        /// <summary>
        /// The title presented in the module’s captionbar (or when the module is used as a dialog).
        /// Optional to implement.
        /// </summary>
        MultiLanguageString ModuleTitle { get; set; }
        /// <summary>
        /// The internal name of the module used as identifier.
        /// </summary>
        string ModuleDisplayName { get; }
        /// <summary>
        /// True if the module is current suspended (meaning that any operation should be naivgated upon).
        /// </summary>
        bool ModuleIsSuspended { get; }

        /// <summary>
        /// The external interface for the applications behind Client Station, to be used by the modules.
        /// </summary>
        IShellMethods Shell { get; set; }
        /// <summary>
        /// The basic data on the module, preset before module initiation.
        /// </summary>
        ModuleItem ModuleItem { get; set; }
        /// <summary>
        /// The external interface for the environments which contain <see cref="IModuleControl"/>s (in this context; ModuleManager).
        /// </summary>
        IModuleHost Host { get; set; }
        /// <summary>
        /// Parameters sent to the module within a launch sequence.
        /// </summary>
        ModuleParameters Parameters { get; set; }

        /// <summary>
        /// Initial client setup of the module, always called before <see cref="Module.IModuleView.Init()"/>.
        /// </summary>
        /// <param name="suspended">True if the module should be suspended on launch.</param>
        void Initialize(bool suspended = false);
        /// <summary>
        /// Re-initiates a module with another parameter setup than at launch ("reuse").
        /// Optional to implement.
        /// </summary>
        /// <param name="parameters">New parameters passed along the launch setup.</param>
        /// <param name="moduleItem">The module item of the launch.</param>
        /// <returns>True if the reused settings where all validated as usable by module, false if that wasn't possible and a new launch with correct parameters is needed.</returns>
        bool ModuleInitializeForReuse(ModuleParameters parameters, ModuleItem moduleItem);
        /// <summary>
        /// Request to close the module.
        /// </summary>
        void Close();
        /// <summary>
        /// Request to resume module operations after a suspend.
        /// </summary>
        void Resume();
        /// <summary>
        /// Request to suspend module operations.
        /// </summary>
        void Suspend();
        /// <summary>
        /// Request to prepare for action when a module is made active (eg. user clicked on it).
        /// Optional to implement.
        /// </summary>
        void ModuleActivated();
        /// <summary>
        /// Request to prepare for being backgrounded and inactive.
        /// Optional to implement.
        /// </summary>
        void ModuleDeactivated();
        /// <summary>
        /// Request where a <see cref="Module.IModuleView">module view</see> or manager notifies the module object with NotifyEventArgs
        /// (can be both arguments ranging from module open/close to pop-up dialog results).
        /// </summary>
        /// <param name="sender">Sender of the event, should be directly detected by the module and not set to each module view.</param>
        void Notify(object sender, NotifyEventArgs e);
        /// <summary>
        /// Prints the module telegram returned by a call to the <see cref="ModuleGetPrintInfo" /> method.
        /// Optional to implement.
        /// </summary>
        void ModulePrint();
        /// <summary>
        /// Used to request the module to prepare for the preview of module print information.
        /// Optional to implement.
        /// </summary>
        void ModulePrintPreview();
        /// <summary>
        /// Requests that, along with the usual getting of title, differant action, instrument, and dropdown (MRU) list, that a unique actionContext object for the module’s task is retrieved.
        /// Optional to implement.
        /// </summary>
        ModuleParameters ModuleGetActionContext();
        /// <summary>
        /// Gets keyaction.
        /// </summary>
        /// <param name="actionId"></param>
        /// <param name="mParams"></param>
        /// <returns></returns>
        bool ModuleOnKeyAction(string actionId, ModuleParameters mParams);
        /// <summary>
        /// Gets current state of the module to be saved in the settings file.
        /// </summary>
        ModuleSettings GetModuleState();
        /// <summary>
        /// Sets the current state of the module, from values saved in the settings file at the time of reinitializing the module.
        /// </summary>
        void SetModuleState(ModuleSettings state);

        /// <summary>
        /// Should return whether the renaming function that is enabled for frontend modules (but optional to implement elsewhere) is enabled for this module.
        /// </summary>
        bool ModuleCanRename();
        /// <summary>
        /// Should call the <see cref="ParentHierarchyChanged" /> method on the implementing <see cref="Module.IModuleView"/>.
        /// </summary>
        void ParentHierarchyChanged();

        /// <summary>
        /// Called by the AWM just before the module's window is closed.  If the method returns true the window may proceed to close.  
        /// If it returns false then the window close will be aborted.  Modules may use this to implement pre-close behavior such as querying the user about saving modifications, etc.  
        /// This event is canceled if the user clicks the close X button on the main windows caption bar while the dialog is open.
        /// </summary>
        /// <returns>True if module is allowed to close.</returns>
        bool QueryCanClose();

        /// <summary>
        /// Returns whether this module is the one described by <paramref name="otherModuleItem"/> and <paramref name="parameters"/>.
        /// </summary>
        bool IsThisYou(ModuleItem otherModuleItem, ModuleParameters parameters);

        /// <summary>
        /// Returns whether this module is similar to the module described by <paramref name="otherModuleItem"/>.
        /// </summary>
        bool IsSimilarTo(ModuleItem otherModuleItem);


        /// <summary>
        /// Version number to clarify what linking commands the module owner understands. <see cref="ModuleLinkingVersion"/>
        /// </summary>
        int SupportedModuleLinkingVersion { get; }

        /// <summary>
        /// Returns which links are currently active.
        /// </summary>
        IEnumerable<NotifyEventArgs> ModuleLinkingCurrentState { get; }

        /// <summary>
        /// Gets the user interface component of the module.
        /// </summary>
        IModuleView DisplayComponent { get; }

        /// <summary>
        /// True of the view don't want to allow the users to make the module FullScreen.
        /// </summary>
        bool SuppressFullScreenCaptionButton { get; }
    }
}
