/*
 * Adapts one module to the shell-side interface it uses. Most calls are forwarded to the host with
 * the wrapped module as their first argument. Reject-reason text, module launching and instrument
 * lookup go to the shell instead. A statistics context is fetched lazily from the host and cached
 * in a field. Dispose releases that context, while the finalizer only drops the reference.
 */
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Menu;
using Dalneza.FrontEnd.ClientStation.Statistics;

namespace Dalneza.FrontEnd.ClientStation.Module
{
    public class ModuleShellAdapter : IModuleShell
    {
        private readonly IModuleHost _host;
        private readonly IModule _module;
        private readonly IShellMethods _shell;

        private IStatisticsContext _moduleStatistics;

        public ModuleShellAdapter(IModuleHost host, IModule module, IShellMethods shell)
        {
            // Each argument is checked before it is stored, so a null fails construction and every
            // other member can use the fields without null checks.
            if (null == host) throw new System.ArgumentNullException("host");
            _host = host;

            if (null == module) throw new System.ArgumentNullException("module");
            _module = module;

            if (null == shell) throw new System.ArgumentNullException("shell");
            _shell = shell;
        }

        ~ModuleShellAdapter()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The cached statistics context is disposed only on the explicit Dispose path, never from
        /// the finalizer. The field is cleared on both paths, so a later read of ModuleStatistics
        /// asks the host again.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing && null != _moduleStatistics)
                _moduleStatistics.Dispose();

            _moduleStatistics = null;
        }

        public string GetCaption()
        {
            return _host.GetCaption(_module);
        }

        public void SetCaption(string caption)
        {
            _host.SetCaption(_module, caption);
        }

        public void Close()
        {
            _host.Close(_module);
        }

        public bool IsDialog()
        {
            return _module.ModuleItem.CheckOA(ObjectAttributes.Dialog);
        }

        public bool IsShowingMessage()
        {
            return _host.IsShowingMessage(_module);
        }

        public bool IsVisible()
        {
            return _host.IsVisible(_module);
        }

        public void ClearMessage()
        {
            // Clearing is done by showing empty text with style index 0.
            _host.ShowMessage(_module, "", 0);
        }

        public void ShowMessage(string message, UserMessageType messageType)
        {
            // A message type not handled by the switch keeps index 0, the same index that
            // ClearMessage passes.
            int styleIndex = 0;            
            switch (messageType)
            {
                case UserMessageType.Info:
                    styleIndex = 306;
                    break;

                case UserMessageType.Warning:
                    styleIndex = 305;
                    break;

                case UserMessageType.Error:
                    styleIndex = 304;
                    break;
            }

            _host.ShowMessage(_module, message, styleIndex);
        }

        public void ShowOrderApprovalDialog(ApproveMultiLegOrderEventArgs eventArgs)
        {
            // When the module does not implement IWin32Window, the as-cast passes null as the
            // owner.
            OrderUIHelper.ShowOrderApprovalDialog(_module as System.Windows.Forms.IWin32Window, eventArgs);
        }

        public IStatisticsContext ModuleStatistics
        {
            get
            {
                // A new context is requested when the cache is empty or inactive, for example on
                // the first read after Dispose has cleared it.
                if ((null == _moduleStatistics) || !_moduleStatistics.Active)
                {
                    _moduleStatistics = _host.GetStatisticsContext();
                }

                // If the host returns null, callers get NullContext instead. The null stays
                // cached, so the next read asks the host again.
                return _moduleStatistics ?? StatisticsContext.NullContext;
            }
        }

        public string ModuleDisplayName
        {
            get { return _module.ModuleDisplayName; }
        }

        public IModule LaunchModule(string moduleName, ModuleParameters moduleParameters, LaunchState launchState, IStatisticsContext stats = null)
        {
            return _shell.LaunchModule(moduleName, moduleParameters, launchState, stats);
        }

        public string GetRejectReasonText(Dalneza.Mits2.Communication.RejectReason reason)
        {
            return _shell.Connection.GetRejectReasonText(reason);
        }

        public void UpdateViewSizeProperties()
        {
            _host.SetModuleMinimumSize(_module);
            _host.SetModulePreferredSize(_module);
            _host.SetResizable(_module);
        }

        public IEnumerable<IMenuItem<ModuleItem>> GetModuleItemsForContextMenu(ModuleParameters parameters)
        {
            List<InstrumentData> instruments = new List<InstrumentData>();
            // Each instrument in the parameters is resolved through the shell in the same order.
            // An empty instrument set yields an empty list for the helper.
            foreach (Instrument inst in parameters.Instruments)
                instruments.Add(_shell.Instruments.GetInstrument(inst));

            // Every item gets the placement ModulePlacementInMenu.None.
            return ContextMenuHelper.AddModulesItemsSection(instruments, _module.ModuleItem, o => ModulePlacementInMenu.None, false);
        }
    }
}
