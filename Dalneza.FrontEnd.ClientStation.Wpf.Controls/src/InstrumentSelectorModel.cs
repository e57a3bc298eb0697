namespace Dalneza.FrontEnd.ClientStation.Wpf.Controls
{
    using System;
    using System.Windows.Forms;

    using Dalneza.Mits2.Communication;
    using Dalneza.Mits2.Communication.Clients;
    using System.ComponentModel;

    /// <summary>
    /// Instrument selector model.
    /// </summary>
    public class InstrumentSelectorModel : LegacyControlModel, IInstrumentSelectorModel
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="shell">IShell implementing type</param>
        /// <param name="instrumentHandler">Specifies the api from which to get instruments.  For example: mitscomponent</param>
        /// <param name="instrumentTypes">Instrument types to filter.</param>
        /// <param name="instrumentStateProvider">Specifies a provider from which to get instrument states.  USE NULL IF in MANUAL mode.</param>
        /// <param name="tooltipProvider">ToolTip to use.</param>
        /// <param name="contractOptionSelectorModel">Option Selector view model.</param>
        /// <param name="instrumentDataList">Instruments list (Use null if not needed)</param>
        public InstrumentSelectorModel(IShell shell, IInstrumentHandler instrumentHandler, InstrumentTypes instrumentTypes, IInstrumentStateProvider instrumentStateProvider, 
            ContractOptionSelectorViewModel contractOptionSelectorModel,
            InstrumentDataList instrumentDataList,
            ToolTip tooltipProvider = null) : base(tooltipProvider)
        {
            // Shell and instrumentHandler are required and checked here. The state provider,
            // option view model and instrument list may be null.
            if (shell == null)
            {
                throw new ArgumentNullException("shell");
            }

            this.Shell = shell;

            if (instrumentHandler == null)
            {
                throw new ArgumentNullException("instrumentHandler");
            }

            this.InstrumentHandler = instrumentHandler;
            this.InstrumentStateProvider = instrumentStateProvider;

            this.SupportedInstrumentTypes = instrumentTypes;
            this.ContractOptionSelectorViewModel = contractOptionSelectorModel;
            this.InstrumentDataList = instrumentDataList;

            // Subscribes to the option view model so its validation changes are re-raised from
            // this model. The subscription is never removed, so the option view model keeps this
            // model alive for as long as it lives.
            if (contractOptionSelectorModel != null)
            {
                contractOptionSelectorModel.PropertyChanged += this.ContractOptionSelectorModel_PropertyChanged;
            }
        }

        #region Properties

        /// <summary>
        /// Gets the ApiHandler.  This is the programming interface the ui uses to get instruments from.
        /// </summary>
        public IInstrumentHandler InstrumentHandler
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the InstrumentStateProvider.  This can be null if in manual mode.
        /// </summary>
        public IInstrumentStateProvider InstrumentStateProvider
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the Contract Option Selector Model.  This can be null if in manual mode.
        /// </summary>
        public ContractOptionSelectorViewModel ContractOptionSelectorViewModel
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets useful shell level services.
        /// </summary>
        public IShell Shell
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the types of instruments that we support.
        /// </summary>
        public InstrumentTypes SupportedInstrumentTypes
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the list of instruments for the selected device.
        /// </summary>
        public InstrumentDataList InstrumentDataList
        {
            get; private set;
        }

        /// <summary>
        /// Gets the Validation Result.
        /// </summary>
        public IValidationResult ValidationResult
        {
            get
            {
                // Returns null if the model was built without a ContractOptionSelectorViewModel,
                // which the constructor accepts as null.
                return this.ContractOptionSelectorViewModel == null ? null : this.ContractOptionSelectorViewModel.ValidationResult;
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Contract Option Selector Property Change Event.
        /// </summary>
        /// <param name="sender">Event Occurrence.</param>
        /// <param name="e">Event Params.</param>
        private void ContractOptionSelectorModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only ValidationResult is forwarded; every other change on the option view model is
            // ignored here.
            switch (e.PropertyName)
            {
                case ValidationResultPropertyName:
                    this.OnPropertyChanged(ValidationResultPropertyName);
                    break;

                default:
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Gets the ValidationResult <see cref="INotifyPropertyChanged"/> PropertyName;
        /// </summary>
        public const string ValidationResultPropertyName = "ValidationResult";
    }
}
