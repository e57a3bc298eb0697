using System;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Wpf.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for InstrumentSelectorOneLine.xaml
    /// </summary>
    public partial class InstrumentSelectorOneLine : UserControl, IDisposable
    {
        #region Fields

        /// <summary>
        /// Holds the model as the concrete InstrumentSelectorModel, because
        /// ContractOptionSelectorViewModel is only on the concrete type. A model that is not this
        /// type arrives as null.
        /// </summary>
        private InstrumentSelectorModel _instrumentSelectorModel;
        /// <summary>
        /// Holds an option instrument that arrived before a model with an option view model
        /// existed; SetInstrumentSelectorModel replays it.
        /// </summary>
        private InstrumentData _pendingInstrument = InstrumentData.NoInstrument;

        /// <summary>
        /// Specify whether an update operation for the ContractOptionSelectorModel has regitratered or unregistered
        /// </summary>
        private enum RegistrationState
        {
            /// <summary>
            /// Unregister for updates
            /// </summary>    
            Unregister,

            /// <summary>
            /// Register
            /// </summary>
            Register
        }

        #endregion
        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public InstrumentSelectorOneLine()
        {
            this.InitializeComponent();

            // Falls back to the theme brush ButtonNormalBackground when none is set;
            // TryFindResource returns null if the resource is missing, leaving the combo boxes
            // with their default background.
            if (CustomComboBackground == null)
            {
                this.CustomComboBackground = this.TryFindResource("ButtonNormalBackground") as System.Windows.Media.Brush;
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// IDispose implementation - cleanup resources and unregister event.
        /// </summary>
        public void Dispose()
        {
            // Unregistering uses the stored model, so this method can be called more than once
            // without throwing.
            this.instrumentSelectorSingle.Dispose();
            this.AdministerInstrumentSelectorModelRegistration(RegistrationState.Unregister);
        }

        #endregion

        #region DependencyProperty - CallPutWidth

        /// <summary>
        /// Dependency property for the width of the call/put combo box.
        /// </summary>
        public static readonly DependencyProperty CallPutWidthProperty =
            DependencyProperty.Register("CallPutWidth", typeof(double), typeof(InstrumentSelectorOneLine), new PropertyMetadata(50.0));

        /// <summary>
        /// Gets/Sets Width of Call/Put values.
        /// </summary>
        public double CallPutWidth
        {
            get => (double)GetValue(CallPutWidthProperty);

            set => SetValue(CallPutWidthProperty, value);	
        }

        #endregion

        #region Dependency Property for ControlSpacing

        /// <summary>
        /// Dependency property for the margin of the controls.
        /// </summary>
        public static readonly DependencyProperty ControlSpacingProperty =
            DependencyProperty.Register("ControlSpacing", typeof(double), typeof(InstrumentSelectorOneLine), new PropertyMetadata(5.0));

        /// <summary>
        /// Gets/Sets the margin of the controls.
        /// </summary>
        public double ControlSpacing
        {
            get => (double)GetValue(ControlSpacingProperty);

            set => SetValue(ControlSpacingProperty, value);	

        }

        #endregion

        #region Dependency Property for CueText

        /// <summary>
        /// Dependency property for the cue text of the user control.
        /// </summary>
        public static readonly DependencyProperty CueTextProperty =
            DependencyProperty.Register("CueText", typeof(string), typeof(InstrumentSelectorOneLine), new PropertyMetadata(""));        

        /// <summary>
        /// Gets/Sets the cue text for the control.
        /// </summary>
        public string CueText
        {
            get => (string)GetValue(CueTextProperty);

            set => SetValue(CueTextProperty, value);	

        }

        #endregion        

        #region Dependency Property for CustomComboBackground

        /// <summary>
        /// Gets/Sets the the alternate background.
        /// </summary>
        public static readonly DependencyProperty CustomComboBackgroundProperty =
            DependencyProperty.Register("CustomComboBackground", typeof(System.Windows.Media.Brush),
            typeof(InstrumentSelectorOneLine),
            new FrameworkPropertyMetadata()
            {
                BindsTwoWayByDefault = true,
                DefaultValue = null
            });

        /// <summary>
        /// Gets/Sets the the alternate background.
        /// </summary>
        public System.Windows.Media.Brush CustomComboBackground
        {
            get => (System.Windows.Media.Brush)GetValue(CustomComboBackgroundProperty);

            set => SetValue(CustomComboBackgroundProperty, value);	

        }
        #endregion
       
        #region Dependency Property for ExpiryWidth

        /// <summary>
        /// Dependency property for the width of the expiry combo box.
        /// </summary>
        public static readonly DependencyProperty ExpiryWidthProperty =
            DependencyProperty.Register("ExpiryWidth", typeof(double), typeof(InstrumentSelectorOneLine), new PropertyMetadata(75.0));


        /// <summary>
        /// Gets/Sets Width of Expiry values.
        /// </summary>
        public double ExpiryWidth
        {
            get => (double)GetValue(ExpiryWidthProperty);

            set => SetValue(ExpiryWidthProperty, value);	

        }
        # endregion

        #region Dependency Property for InstrumentTypes

        /// <summary>
        /// Backing DependencyProperty for InstrumentTypes. This enables
        /// animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty InstrumentTypesProperty =
            DependencyProperty.Register(
                "InstrumentTypes",
                typeof(InstrumentTypes),
                typeof(InstrumentSelectorOneLine),
                new FrameworkPropertyMetadata()
                {
                    PropertyChangedCallback = new PropertyChangedCallback(OnInstrumentTypesChanged),
                    BindsTwoWayByDefault = false
                });

        /// <summary>
        /// Gets the supported instrument types.
        /// </summary>
        public InstrumentTypes InstrumentTypes
        {
            get => (InstrumentTypes)this.GetValue(InstrumentTypesProperty);

            set => this.SetValue(InstrumentTypesProperty, value);
        }

        /// <summary>
        /// Handles changes to the InstrumentTypes DependencyProperty.
        /// </summary>
        /// <param name="d">DependencyObject owner of property.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnInstrumentTypesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion

        #region Dependency Property for SelectedInstrument

        /// <summary>
        /// Backing DependencyProperty for SelectedInstrument. This enables
        /// animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty SelectedInstrumentProperty =
            DependencyProperty.Register(
                "Instrument",
                typeof(InstrumentData),
                typeof(InstrumentSelectorOneLine),
                new FrameworkPropertyMetadata()
                {
                    PropertyChangedCallback = new PropertyChangedCallback(OnInstrumentChanged),
                    BindsTwoWayByDefault = true
                });

        /// <summary>
        /// Gets/sets the selected instrument.
        /// </summary>
        public InstrumentData Instrument
        {
            // Note that the CLR property is Instrument while the field is named
            // SelectedInstrumentProperty; bindings must use the registered name "Instrument".
            get => (InstrumentData)this.GetValue(SelectedInstrumentProperty);

            set => this.SetValue(SelectedInstrumentProperty, value);
        }

        /// <summary>
        /// Handles changes to the Instrument DependencyProperty.
        /// </summary>
        /// <param name="d">DependencyObject owner of property.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnInstrumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            InstrumentSelectorOneLine control = d as InstrumentSelectorOneLine;
            if (control != null && e.NewValue != e.OldValue)
            {
                InstrumentData instrument = e.NewValue as InstrumentData;

                // Null and NoInstrument are ignored here, so clearing Instrument does not clear
                // DisplayInstrument or the option selectors.
                if (instrument != null && instrument != InstrumentData.NoInstrument)
                {
                    control.SetInstrument(instrument);
                }
            }
        }

        /// <summary>
        /// Sets the instrument.
        /// </summary>
        /// <param name="id">The instrument.</param>
        private void SetInstrument(InstrumentData id)
        {
            if (id  != null)
            {
                this._pendingInstrument = InstrumentData.NoInstrument;
                // Option types are routed to the option view model. Anything else becomes
                // DisplayInstrument directly and clears the option root, so the option combo boxes
                // empty out.
                if (ContractOptionsHelper.IsOptionType((id).Type))
                {
                    if (this._instrumentSelectorModel != null
                        && this._instrumentSelectorModel.ContractOptionSelectorViewModel != null)
                    {
                        // An option type that is neither a root nor a specific option is silently
                        // dropped.
                        if (id.IsOptionRoot)
                        {
                            this._instrumentSelectorModel.ContractOptionSelectorViewModel.OptionRootInstrument = id;
                        }
                        else if (id.IsOption)
                        {
                            this._instrumentSelectorModel.ContractOptionSelectorViewModel.SpecificOptionInstrument = id;
                        }
                    }
                    else
                    {
                        // Without an option view model the instrument is parked. Only the most
                        // recent one is kept, and it is retried when a model is assigned.
                        this._pendingInstrument = id;
                    }
                }
                else
                {
                    if (this._instrumentSelectorModel != null && this._instrumentSelectorModel.ContractOptionSelectorViewModel != null)
                    {
                        this._instrumentSelectorModel.ContractOptionSelectorViewModel.OptionRootInstrument = null;
                    }
                    // This assignment re-enters SetInstrument through OnDisplayInstrumentChanged.
                    // The recursion stops because the value has already been set, so the second
                    // change notification is suppressed.
                    this.DisplayInstrument = id;
                }
            }
            else
            {
                this.DisplayInstrument = id;
            }

            // Recomputed on every set because the option view model may have changed whether
            // option selectors are shown.
            this.SetShowInstrumentSelectorAndOptionSelectors();
        }

        #endregion

        #region Dependency Property for InstrumentSelectorModel



        /// <summary>
        /// Backing DependencyProperty for InstrumentSelectorModel. This enables
        /// animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty InstrumentSelectorModelProperty =
            DependencyProperty.Register(
                "InstrumentSelectorModel",
                typeof(IInstrumentSelectorModel),
                typeof(InstrumentSelectorOneLine),
                new FrameworkPropertyMetadata()
                {
                    PropertyChangedCallback = new PropertyChangedCallback(OnInstrumentSelectorModelChanged),
                    BindsTwoWayByDefault = false
                }); 

        /// <summary>
        /// Gets or sets the InstrumentSelectorModel.
        /// </summary>
        public IInstrumentSelectorModel InstrumentSelectorModel
        {
            get => (IInstrumentSelectorModel)this.GetValue(InstrumentSelectorModelProperty);

            set => this.SetValue(InstrumentSelectorModelProperty, value);
        }

        /// <summary>
        /// Handles changes to the InstrumentSelectorModel dependency property.
        /// </summary>
        /// <param name="d">The user control as a dependency object.</param>
        /// <param name="e">Event Arguments.</param>
        private static void OnInstrumentSelectorModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            InstrumentSelectorOneLine control = d as InstrumentSelectorOneLine;
            if (control != null && e.NewValue != e.OldValue)
            {
                // A model that is not the concrete InstrumentSelectorModel is treated as null,
                // which removes option handling.
                control.SetInstrumentSelectorModel(e.NewValue as InstrumentSelectorModel);
            }
        }

        /// <summary>
        /// Sets the instrument selector model.
        /// </summary>
        /// <param name="model">Instrument selector model.</param>
        private void SetInstrumentSelectorModel(InstrumentSelectorModel model)
        {
            // Unhook from the old model's option view model before replacing it, so no events
            // arrive from a model that is no longer in use.
            this.AdministerInstrumentSelectorModelRegistration(RegistrationState.Unregister);

            this._instrumentSelectorModel = model;

            this.AdministerInstrumentSelectorModelRegistration(RegistrationState.Register);

            // SetInstrument clears _pendingInstrument and parks it again only if there is still
            // no option view model.
            if (_pendingInstrument != null &&
                  _pendingInstrument != InstrumentData.NoInstrument)
            {
                this.SetInstrument(_pendingInstrument);
            }
        }
        
        /// <summary>
        /// Registers or unregisters for contract option selector update notifications
        /// </summary>
        /// <param name="state">The <see cref="RegistrationState"/></param>
        private void AdministerInstrumentSelectorModelRegistration(RegistrationState state)
        {
            if (this._instrumentSelectorModel != null && this._instrumentSelectorModel.ContractOptionSelectorViewModel != null)
            {
                if (state == RegistrationState.Register)
                {
                    this._instrumentSelectorModel.ContractOptionSelectorViewModel.PropertyChanged += this.ContractOptionSelectorViewModel_PropertyChanged;
                }
                else
                {
                    this._instrumentSelectorModel.ContractOptionSelectorViewModel.PropertyChanged -= this.ContractOptionSelectorViewModel_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Property change event handler for the ContractOptionSelectorViewModel child view model.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">Event Arguments.</param>
        private void  ContractOptionSelectorViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ContractOptionSelectorViewModel contractOptionSelectorViewModel = sender as ContractOptionSelectorViewModel;
            if (contractOptionSelectorViewModel != null)
            {
                switch (e.PropertyName)
                {
                    // The root selection updates only what is displayed; Instrument is left
                    // unchanged until a specific option is chosen.
                    case "OptionRootInstrument":
                        this.DisplayInstrument = contractOptionSelectorViewModel.OptionRootInstrument;
                        break;
                    case "SpecificOptionInstrument":
                        // Setting Instrument re-enters SetInstrument and writes
                        // SpecificOptionInstrument again with the same value. The loop ends
                        // provided the view model does not raise a change for an equal value.
                        this.Instrument = contractOptionSelectorViewModel.SpecificOptionInstrument;
                        this.DisplayInstrument = contractOptionSelectorViewModel.OptionRootInstrument;
                        break;
                }
            }
        }

        #endregion

        #region Dependency Property for DisplayInstrument

        /// <summary>
        /// Backing DependencyProperty for DisplayInstrument. This enables
        /// animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty DisplayInstrumentProperty =
            DependencyProperty.Register(
                "DisplayInstrument",
                typeof(InstrumentData),
                typeof(InstrumentSelectorOneLine),
                new FrameworkPropertyMetadata()
                {
                    PropertyChangedCallback = new PropertyChangedCallback(OnDisplayInstrumentChanged),
                    BindsTwoWayByDefault = true,
                    DefaultValue = null
                });

        /// <summary>
        /// Gets/sets the Display instrument (Root or non-Option types).
        /// </summary>
        public InstrumentData DisplayInstrument
        {
            get => (InstrumentData)this.GetValue(DisplayInstrumentProperty);

            set => this.SetValue(DisplayInstrumentProperty, value);
        }

        /// <summary>
        /// Handles changes to the DisplayInstrument DependencyProperty.
        /// </summary>
        /// <param name="d">DependencyObject owner of property.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnDisplayInstrumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            InstrumentSelectorOneLine control = d as InstrumentSelectorOneLine;
            if (control != null && e.NewValue != e.OldValue)
            {               
                // Any non-identical new value, including null, goes through SetInstrument, so
                // DisplayInstrument accepts root and non-option instruments as well as null.
                control.DisplayInstrumentChanged(e.NewValue as InstrumentData);
            }
        }

        /// <summary>
        /// Invoked when the Display Instrument changes (when set by view code).
        /// </summary>
        /// <param name="instrument">an <see cref="InstrumentData"/></param>
        private void DisplayInstrumentChanged(InstrumentData instrument)
        {
            this.SetInstrument(instrument);
        }

        #endregion

        #region Dependency Property for InstrumentWidth

        /// <summary>
        /// Dependency property for the width of the instrument combo box.
        /// </summary>
        public static readonly DependencyProperty InstrumentWidthProperty =
            DependencyProperty.Register("InstrumentWidth", typeof(double), typeof(InstrumentSelectorOneLine), new PropertyMetadata(100.0));

        /// <summary>
        /// Gets or sets of width of instrument display and root option values.
        /// </summary>
        public double InstrumentWidth
        {
            get => (double)GetValue(InstrumentWidthProperty);

            set => SetValue(InstrumentWidthProperty, value);	

        }

        #endregion

        #region Dependency Property for ShowInstrumentSelector

        /// <summary>
        /// Dependency property for the show instrument selector or the single instrument only
        /// </summary>
        public static readonly DependencyProperty ShowInstrumentSelectorProperty =
            DependencyProperty.Register("ShowInstrumentSelector",
                                        typeof(bool),
                                        typeof(InstrumentSelectorOneLine),
                                        new FrameworkPropertyMetadata
                                        {
                                            PropertyChangedCallback =
                                                new PropertyChangedCallback(OnShowInstrumentSelectorChanged),
                                            BindsTwoWayByDefault = true, DefaultValue = true
                                        });

        /// <summary>
        /// Gets/Sets if the instrument selector objects are displayed.
        /// </summary>
        public bool ShowInstrumentSelector
        {
            get => (bool) GetValue(ShowInstrumentSelectorProperty);

            set => SetValue(ShowInstrumentSelectorProperty, value);
        }

        /// <summary>
        /// The ShowInstrumentSelectorChanged event handler.
        /// </summary>
        /// <param name="d">The dependency object</param>
        /// <param name="e">The passed arguments for the dependency event.</param>
        private static void OnShowInstrumentSelectorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            InstrumentSelectorOneLine control = d as InstrumentSelectorOneLine;
            if (control != null && e.NewValue != e.OldValue)
            {
                control.SetShowInstrumentSelectorAndOptionSelectors();
            }
        }

        #endregion

        #region Dependency Property for ShowInstrumentSelectorAndOptionSelectors

        /// <summary>
        /// Dependency property for the show instrument selector or the single instrument only.
        /// </summary>
        public static readonly DependencyProperty ShowInstrumentSelectorAndOptionSelectorsProperty =
            DependencyProperty.Register("ShowInstrumentSelectorAndOptionSelectors",
                typeof(bool),
                typeof(InstrumentSelectorOneLine),
                new PropertyMetadata(true));

        /// <summary>
        /// Gets/Sets if the instrument selector objects are displayed.
        /// </summary>
        public bool ShowInstrumentSelectorAndOptionSelectors
        {
            get => (bool)GetValue(ShowInstrumentSelectorAndOptionSelectorsProperty);

            set => SetValue(ShowInstrumentSelectorAndOptionSelectorsProperty, value);
        }

        /// <summary>
        /// Set ShowInstrumentSelectorAndOptionSelectors property based on the ShowInstrumentSelector and ShowOptionSelectors property.
        /// </summary>
        public void SetShowInstrumentSelectorAndOptionSelectors()
        {
            // Option selectors are shown only when the user asked for the selector and an option
            // view model exists that wants them. With no model the result is always false.
            this.ShowInstrumentSelectorAndOptionSelectors =
                (this.ShowInstrumentSelector &&
                this._instrumentSelectorModel != null &&
                this._instrumentSelectorModel.ContractOptionSelectorViewModel != null &&
                this._instrumentSelectorModel.ContractOptionSelectorViewModel.ShowOptionSelectors);
        }

        #endregion

        #region Dependency Property for StrikeWidth 

        /// <summary>
        /// Dependency property for the width of the strike combo box.
        /// </summary>
        public static readonly DependencyProperty StrikeWidthProperty =
            DependencyProperty.Register("StrikeWidth", typeof(double), typeof(InstrumentSelectorOneLine), new PropertyMetadata(75.0));

        /// <summary>
        /// Gets/Sets Width of Strike values.
        /// </summary>
        public double StrikeWidth
        {
            get => (double)GetValue(StrikeWidthProperty);

            set => SetValue(StrikeWidthProperty, value);	

        }

        #endregion
    }
}
