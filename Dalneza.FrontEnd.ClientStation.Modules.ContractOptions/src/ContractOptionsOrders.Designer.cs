namespace Dalneza.FrontEnd.ClientStation.Modules
{
    using System;
    using Dalneza.Mits2.Communication;
    using Dalneza.Mits2.Communication.Clients;
    using Dalneza.FrontEnd.ClientStation.Controls;

    public partial class ContractOptionsOrders
    {
        private class ContractOptionOrderModuleProperties : OrderModuleProperties, IProvideModuleProperties
        {
            private readonly IProvideInstrumentLookUp _provideInstrumentLookUp;

            private InstrumentData _optionRootInstrument;
            private InstrumentData _underlyingInstrument;
            private int _clientId;
            private bool _initializing;

            public ContractOptionOrderModuleProperties(IModule module, InstrumentTypes supportedInstrumentTypes, IProvideInstrumentLookUp provideInstrumentLookUp) : base(module, supportedInstrumentTypes)
            {
                _provideInstrumentLookUp = provideInstrumentLookUp;
            }

            public bool NotifyUpdates { get; set; }

            public InstrumentData OptionRootInstrument
            {
                get { return _optionRootInstrument; }
            }

            public InstrumentData UnderlyingInstrument
            {
                get { return _underlyingInstrument; }
            }

            public InstrumentData OptionInstrument
            {
                get { return Instrument; }
                set { Instrument = value; }
            }

            public override InstrumentData Instrument
            {
                get { return base.Instrument; }
                set
                {
                    base.Instrument = value;
                    if (value != null && value.IsValid)
                    {
                        _optionRootInstrument = _provideInstrumentLookUp.InstrumentHandler.GetOptionRoot(value);
                    }
                    else
                    {
                        _optionRootInstrument = null;
                    }
                    _underlyingInstrument = null;
                }
            }

            public bool PanelAccountCollapsed
            {
                get
                {
                    return false;
                }
                set
                {
                }
            }

            public int ClientId
            {
                get { return _clientId; }
                set { _clientId = value; }
            }

            public event EventHandler PropertiesInitialized;

            private void RaisePropertiesInitalized()
            {
                PropertiesInitialized.SafeInvoke(this, EventArgs.Empty);
            }

            public void ResetOptionParams()
            {
                _optionRootInstrument = null;
                _underlyingInstrument = null;
                base.Instrument = null;
            }

            protected override void DoImportInstrument(ModuleParameters parameters)
            {
                InstrumentData optionRootInstrument;
                InstrumentData optionInstrument;
                InstrumentData underlyingInstrument;

                if (ContractOptionsUtils.GetInstrumentDetailsFromModuleParams(parameters, _provideInstrumentLookUp, out optionRootInstrument, out optionInstrument, out underlyingInstrument))
                {
                    _optionRootInstrument = optionRootInstrument;
                    base.Instrument = optionInstrument;
                    _underlyingInstrument = underlyingInstrument;
                }
            }

            protected override void DoImportModuleState(IPersistedDataGetter data)
            {
                try
                {
                    Initializing = true;

                    base.DoImportModuleState(data);
                }
                finally
                {
                    Initializing = false;
                }
            }
            protected override void DoImportParameters(ModuleParameters parameters)
            {
                try
                {
                    Initializing = true;

                    base.DoImportParameters(parameters);
                }
                finally
                {
                    Initializing = false;
                }
            }
            protected override void DoResetParameters()
            {
                try
                {
                    Initializing = true;

                    base.DoResetParameters();

                    ResetOptionParams();
                }
                finally
                {
                    Initializing = false;
                }
            }

            private bool Initializing
            {
                set
                {
                    if (_initializing == value)
                    {
                        return;
                    }
                    _initializing = value;
                    if (!_initializing)
                    {
                        RaisePropertiesInitalized();
                    }
                }
            }
        }
    }
}
