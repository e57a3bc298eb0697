using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.Utils;


namespace Dalneza.FrontEnd.ClientStation.Module
{
    /// <summary>
    /// Do not implement. Derive from ModuleModel.
    /// </summary>
    [SuppressMessage("ReSharper", "CommentTypo")]
    [SuppressMessage("ReSharper", "UnusedMemberInSuper.Global")]
    public interface IModuleModel : INotifyPropertyChanged, IDisposable
    {
            IModuleProperties ModuleProperties { get; set; }
            bool ModuleIsSuspended { get; set; }

            /// <summary>
            /// Receives host events as ClientStationEvent payloads; callers through either
            /// interface reach this member.
            /// </summary>
            void ModuleNotify(object sender, EventArgs<ClientStationEvent> e);

            /// <summary>
            /// Module should clear cached data and resume. Module window has been restored. Derive from ModelBase
            /// so clear cached data will be handled automatically.
            /// </summary>
            void ModuleResume();

            /// <summary>
            /// Module should clear cached data and temporarily suspend operation. Module window lost activation.
            /// Derive from ModelBase so clear cached data will be handled automatically.
            /// </summary>
            void ModuleSuspend();
    }

    /// <summary>
    /// Do not implement. Derive from ModuleModel.
    /// </summary>
    /// <typeparam name="TProperty">The IModuleProperty type for which restore parameters are available</typeparam>
    public interface IModuleModel<TProperty> : IModuleModel where TProperty : IModuleProperties<TProperty>
    {
        /// <summary>
        /// Hides the non-generic ModuleProperties; implementations should return the same settings
        /// object from both so either interface sees one state.
        /// </summary>
        new TProperty ModuleProperties { get; set; }

        /// <summary>
        /// Module must initialize itself using the given restorable parameters.
        /// </summary>
        /// <param name="properties"></param>
        void ModuleInitializeFromProperties(TProperty properties);
    }
}
