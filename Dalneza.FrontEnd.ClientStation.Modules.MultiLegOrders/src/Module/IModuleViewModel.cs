using Dalneza.FrontEnd.ClientStation.Module;
using Dalneza.FrontEnd.ClientStation.Mvvm;
using System.Diagnostics.CodeAnalysis;

namespace Dalneza.FrontEnd.ClientStation.Module
{
    /// <summary>
    /// Do not implement directly. Derive from ModuleViewModelBase to automatically get all necessary properties and plumbing to host shell.
    /// </summary>
    [SuppressMessage("ReSharper", "CommentTypo")]
    [SuppressMessage("ReSharper", "UnusedMemberInSuper.Global")]
    [SuppressMessage("ReSharper", "UnusedParameter.Global")]
    public interface IModuleViewModel : IViewModel, System.IDisposable
    {
        /// <summary>
        /// Refresh displayed data
        /// </summary>
        void Refresh();
    }
}
