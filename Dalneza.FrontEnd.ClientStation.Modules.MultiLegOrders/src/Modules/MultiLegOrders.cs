/*
 * Builds the combination order ticket from its four parts through the factory overrides:
 * properties, model, view model and view. Each part is built from the one before it. The view
 * model takes ModuleModel, and the view takes ModuleViewModel as its DataContext, so the model
 * must exist before the view model and the view model before the view. The model starts with the
 * shell's current trading state and safety settings. ModuleOnNotify keeps both up to date after
 * shell events and passes changes to the disclaimer rules on to the model.
 */
using Dalneza.FrontEnd.ClientStation.Module;
using Dalneza.FrontEnd.ClientStation.Wpf.Controls;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// The combination order ticket ("Trade.All.CombinationOrder"): a multi-leg option order
    /// placed or changed as one, on a WPF view over MultiLegOrdersViewModel.
    /// </summary>
    public class MultiLegOrders : ModuleBase<IMultiLegOrdersProperties, MultiLegOrdersView, MultiLegOrdersViewModel, IMultiLegOrdersModel>
    {
        protected override IMultiLegOrdersProperties ModuleDoCreateModuleProperties(IFramework framework)
        {
            return new MultiLegOrdersProperties(framework);
        }

        protected override IMultiLegOrdersModel ModuleDoCreateModuleModel(IFramework framework)
        {
            // Trading state and safety settings are copied once, here at creation; every later
            // change reaches the model only through ModuleOnNotify.
            return new MultiLegOrdersModel(framework, ServiceProvider, ModuleSynchronizeInvoke)
            {
                TradingSafetySettings = Shell.Settings.TradingSafetySettings,
                IsTradingEnabled = Shell.IsTradingEnabled
            };
        }

        protected override MultiLegOrdersViewModel ModuleDoCreateModuleViewModel()
        {
            var clientInformation = ServiceProvider.GetService<IClientInformation>();
            // The same type mask goes to both the account selector and the instrument selector, so
            // both offer choices from one set of instrument types.
            InstrumentTypes types = MultiLegOrderTradeLogicTypes;
            return new MultiLegOrdersViewModel(ModuleShell, ModuleModel, new MultiLegOrdersSubComponentFactory(),
                new AccountSelectorModel(clientInformation, types), new AllocationKeySelectorModel(clientInformation),
                new InstrumentSelectorModel(Shell, Shell.Instruments, types, null, null, null));
        }

        protected override MultiLegOrdersView ModuleDoCreateModuleView()
        {
            return new MultiLegOrdersView { DataContext = ModuleViewModel };
        }

        private static InstrumentTypes MultiLegOrderTradeLogicTypes
        {
            // A flags union: the two option kinds plus the whole listed-stock group.
            get { return InstrumentTypes.CFDOption | InstrumentTypes.FxOption | InstrumentTypesGroups.ListedStock; }
        }

        protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
        {
            // Any other event is ignored.
            switch (e.EventType)
            {
                case ClientStationEvent.GotTrading:
                    ModuleModel.IsTradingEnabled = Shell.IsTradingEnabled;
                    break;
                case ClientStationEvent.TradingSafetySettingChanged:
                    ModuleModel.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
                    break;
                case ClientStationEvent.PreTradeDisclaimerRuleChanged:
                    // The as cast gives null when the event carries a payload of another type.
                    ModuleModel.PreTradedeDisclaimersChanged(e.Data as PreTradeDisclaimerRule);
                    break;
            }
        }
    }
}
