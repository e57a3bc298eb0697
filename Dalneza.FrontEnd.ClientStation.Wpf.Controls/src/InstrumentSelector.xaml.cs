using System;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Wpf.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for InstrumentSelector.xaml
    /// </summary>
    public partial class InstrumentSelector : UserControl, IDisposable
    {
        /// <summary>
        /// Holds an instrument set before the hosted selector finished initializing; replayed by
        /// Initialize once the model arrives. NoInstrument means nothing is waiting.
        /// </summary>
        private InstrumentData _pendingInstrument = InstrumentData.NoInstrument;

        /// <summary>
        /// Wraps the Windows Forms InstrumentSelectorSingle in a WindowsFormsHost and mirrors its
        /// selection into the SelectedInstrument dependency property so bindings see user choices.
        /// </summary>
        public InstrumentSelector()
        {
            this.InitializeComponent();
            // The handler copies the hosted control's choice back into SelectedInstrument, which
            // binds two-way by default, so user picks reach the view model.
            this.instrumentSelector.InstrumentSelected += this.InstrumentSelector_InstrumentSelected;

            // The hosted control is given its WPF host so it can reach the WPF side; this must
            // follow InitializeComponent, which creates both named elements.
            this.instrumentSelector.WpfHost = this.host;
        }

        #region IDisposable Members

        /// <summary>
        /// Dispose of contained WindowsFormsHost.
        /// </summary>
        public void Dispose()
        {
            // Repeated calls are harmless: the handler is detached and the host disposed only on
            // the first call.
            if (! this.IsDisposed)
            {
                // Detach before disposing the host so no selection event can reach this control
                // while or after the hosted selector is torn down.
                this.instrumentSelector.InstrumentSelected -= this.InstrumentSelector_InstrumentSelected;
                this.host.Dispose();
            }

            this.IsDisposed = true;
        }

        /// <summary>
        /// Gets whether this object instance has been disposed or not.
        /// </summary>
        public bool IsDisposed { get; private set; }

        #endregion

        #region Event handling

        /// <summary>
        /// Handle event fired when user selects an instrument.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments</param>
        private void InstrumentSelector_InstrumentSelected(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Setting SelectedInstrument here fires OnSelectedInstrumentChanged, which pushes the
            // value back into the hosted control unless it is null, NoInstrument or unchanged.
            this.SelectedInstrument = this.instrumentSelector.SelectedInstrumentData;
        }

        #endregion

        #region Dependency Property for CueText

        /// <summary>
        /// Backing DependencyProperty for CueText. This enables
        /// animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty CueTextProperty =
            DependencyProperty.Register(
                "CueText",
                typeof(string),
                typeof(InstrumentSelector),
                new FrameworkPropertyMetadata()
                {
                    PropertyChangedCallback = new PropertyChangedCallback(OnCueTextChanged),
                    BindsTwoWayByDefault = false
                });

        /// <summary>
        /// Gets/sets the cue text.
        /// </summary>
        public string CueText
        {
            get => (string)this.GetValue(CueTextProperty);

            set => this.SetValue(CueTextProperty, value);
        }

        /// <summary>
        /// Handles changes to the CueText DependencyProperty.
        /// </summary>
        /// <param name="dependencyObject">DependencyObject owner of property.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnCueTextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            InstrumentSelector control = dependencyObject as InstrumentSelector;
            if (control != null)
            {
                // Concatenating with an empty string turns a null new value into an empty string
                // before it reaches the hosted control.
                control.SetCueText(e.NewValue + "");
            }
        }

        /// <summary>
        /// Update control property.
        /// </summary>
        /// <param name="cueText">Cue text.</param>
        private void SetCueText(string cueText)
        {
            this.instrumentSelector.CueText = cueText;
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
                typeof(InstrumentSelector),
                new FrameworkPropertyMetadata()
                {
                    PropertyChangedCallback = new PropertyChangedCallback(OnInstrumentSelectorModelChanged),
                    BindsTwoWayByDefault = false
                });

        /// <summary>
        /// Gets or sets the data/view model for the selector UI.
        /// </summary>
        public IInstrumentSelectorModel InstrumentSelectorModel
        {
            get => (IInstrumentSelectorModel)this.GetValue(InstrumentSelectorModelProperty);

            set => this.SetValue(InstrumentSelectorModelProperty, value);
        }

        /// <summary>
        /// Handles changes to the InstrumentSelectorModel DependencyProperty.
        /// </summary>
        /// <param name="dependencyObject">DependencyObject owner of property.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnInstrumentSelectorModelChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            InstrumentSelector control = dependencyObject as InstrumentSelector;
            // Reassigning the same model instance does not reinitialize, and a null new value
            // leaves the hosted selector as it is.
            if (control != null && e.NewValue != null && e.NewValue != e.OldValue)
            {
                // All hosted selector setup happens here, so the hosted control stays
                // uninitialized until a model is supplied.
                control.Initialize();
            }
        }

        #endregion

        #region Dependency Property for InstrumentTypes

        /// <summary>
        /// Backing DependencyProperty for InstrumentTypes. This enables
        /// animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty InstrumentTypesProperty =
            DependencyProperty.Register(
                "InstrumentTypes",
                typeof(InstrumentTypes),
                typeof(InstrumentSelector),
                new FrameworkPropertyMetadata()
                {
                    PropertyChangedCallback = new PropertyChangedCallback(OnInstrumentTypesChanged),
                    BindsTwoWayByDefault = false
                });

        /// <summary>
        /// Gets/sets the instrument types.
        /// </summary>
        public InstrumentTypes InstrumentTypes
        {
            get => (InstrumentTypes)this.GetValue(InstrumentTypesProperty);

            set => this.SetValue(InstrumentTypesProperty, value);
        }

        /// <summary>
        /// Handles changes to the InstrumentTypes DependencyProperty.
        /// </summary>
        /// <param name="dependencyObject">DependencyObject owner of property.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnInstrumentTypesChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion

        #region Dependency Property for LargeSelectedFont

        /// <summary>
        /// Backing DependencyProperty for LargeSelectedFont. 
        /// </summary>
        public static readonly DependencyProperty UseLargeSelectedFontProperty =
            DependencyProperty.Register("UseLargeSelectedFont", typeof( bool ), typeof( InstrumentSelector ),
                                        new PropertyMetadata(false));


        /// <summary>
        /// Gets/set flag indicating that selected text should use a font
        /// larger than the normal font.
        /// </summary>
        public bool UseLargeSelectedFont
        {
            get => ( bool ) GetValue( UseLargeSelectedFontProperty );

            set => SetValue( UseLargeSelectedFontProperty, value );
        }

        #endregion

        #region Dependency Property for SelectedInstrument

        /// <summary>
        /// Backing DependencyProperty for SelectedInstrument. This enables
        /// animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty SelectedInstrumentProperty =
            DependencyProperty.Register(
                "SelectedInstrument",
                typeof(InstrumentData),
                typeof(InstrumentSelector),
                new FrameworkPropertyMetadata()
                {
                    PropertyChangedCallback = new PropertyChangedCallback(OnSelectedInstrumentChanged),
                    BindsTwoWayByDefault = true
                });

        /// <summary>
        /// Gets/sets the selected instrument.
        /// </summary>
        public InstrumentData SelectedInstrument
        {
            get => (InstrumentData)this.GetValue(SelectedInstrumentProperty);

            set => this.SetValue(SelectedInstrumentProperty, value);
        }

        /// <summary>
        /// Handles changes to the SelectedInstrument DependencyProperty.
        /// </summary>
        /// <param name="dependencyObject">DependencyObject owner of property.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnSelectedInstrumentChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            InstrumentSelector control = dependencyObject as InstrumentSelector;
            // The comparison is by reference, so an equal but distinct InstrumentData still counts
            // as a change.
            if (control != null && e.NewValue != e.OldValue)
            {
                InstrumentData instrument = e.NewValue as InstrumentData;

                // Null and NoInstrument are not pushed down, so clearing the property leaves the
                // hosted control showing its last choice.
                if (instrument != null && instrument != InstrumentData.NoInstrument)
                {
                    control.SetInstrument(instrument);
                }
            }
        }
        #endregion

        #region Dependency Property for ShowDescription

        /// <summary>
        /// Backing DependencyProperty for ShowDescription. This enables
        /// animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty ShowDescriptionProperty =
            DependencyProperty.Register(
                "ShowDescription",
                typeof(bool),
                typeof(InstrumentSelector),
                new FrameworkPropertyMetadata()
                {
                    PropertyChangedCallback = new PropertyChangedCallback(OnShowDescriptionChanged),
                    BindsTwoWayByDefault = false
                });

        /// <summary>
        /// Gets/sets whether the instrument description should be shown or not.
        /// </summary>
        public bool ShowDescription
        {
            get => (bool)this.GetValue(ShowDescriptionProperty);

            set => this.SetValue(ShowDescriptionProperty, value);
        }

        /// <summary>
        /// Handles changes to the ShowDescription DependencyProperty.
        /// </summary>
        /// <param name="dependencyObject">DependencyObject owner of property.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnShowDescriptionChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            InstrumentSelector control = dependencyObject as InstrumentSelector;
            if (control != null)
            {
                // Treats anything that is not a boxed true as false, which covers a null new
                // value.
                bool showDescription = e.NewValue is bool && (bool)e.NewValue;
                control.SetShowDescription(showDescription);
            }
        }

        /// <summary>
        /// Update control property.
        /// </summary>
        /// <param name="showDescription">Show item description.</param>
        private void SetShowDescription(bool showDescription)
        {
            this.instrumentSelector.ShowItemDescription = showDescription;
        }

        #endregion

        #region Dependency Property for ShowDialogButton

        /// <summary>
        /// Backing DependencyProperty for ShowDialogButton. This enables
        /// animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty ShowDialogButtonProperty =
            DependencyProperty.Register(
                "ShowDialogButton",
                typeof(bool),
                typeof(InstrumentSelector),
                new FrameworkPropertyMetadata()
                {
                    PropertyChangedCallback = new PropertyChangedCallback(OnShowDialogButtonChanged),
                    DefaultValue = true,
                    BindsTwoWayByDefault = false
                });

        /// <summary>
        /// Gets/sets whether the dialog button should be shown or not.
        /// </summary>
        public bool ShowDialogButton
        {
            get => (bool)this.GetValue(ShowDialogButtonProperty);

            set => this.SetValue(ShowDialogButtonProperty, value);
        }

        /// <summary>
        /// Handles changes to the ShowDialogButton DependencyProperty.
        /// </summary>
        /// <param name="dependencyObject">DependencyObject owner of property.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnShowDialogButtonChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            InstrumentSelector control = dependencyObject as InstrumentSelector;
            if (control != null)
            {
                // Treats anything that is not a boxed true as false. The metadata default is true,
                // but the callback does not run for the default, so the hosted control keeps its
                // own initial button state until the property is set.
                bool showDialogButton = e.NewValue is bool && (bool)e.NewValue;
                control.SetShowDialogButton(showDialogButton);
            }
        }

        /// <summary>
        /// Update control property.
        /// </summary>
        /// <param name="showDialogButton">Show dialog button.</param>
        private void SetShowDialogButton(bool showDialogButton)
        {
            this.instrumentSelector.SetShowDialogButton(showDialogButton);
        }

        #endregion        

        #region Private Methods

        /// <summary>
        /// Update control with data from this property. ItemSelector does some
        /// initialization during initial load, so checks are done to ensure that
        /// this latr update is only done if the selector object has been initialized.
        /// If it is was not initialized, then inform the ItemSelecor of the setting 
        /// later on after initialization takes place.
        /// </summary>
        /// <param name="id">The InstrumentData object</param>
        private void SetInstrument(InstrumentData id)
        {
            // Before the hosted control is initialized the instrument is parked in
            // _pendingInstrument. A later call before initialization overwrites an earlier one, so
            // only the most recent is kept.
            if (this.instrumentSelector.IsInitialized)
            {
                this.instrumentSelector.SetSelectedInstrumentData(id);
            }
            else
            {
                this._pendingInstrument = id;
            }
        }

        /// <summary>
        /// Provide the ItemSelectorEx with the IInstrumentSelectorModel 
        /// dependency property information necessary to complete 
        /// its initialization.
        /// </summary>
        private void Initialize()
        {
            // The strategy type and display mode are fixed here rather than taken from the model.
            // This must run first, because the icon, tooltip and pending instrument steps below
            // assume an initialized selector.
            this.instrumentSelector.Initialize(
                        this.InstrumentSelectorModel.Shell,
                        this.InstrumentSelectorModel.InstrumentStateProvider,
                        this.InstrumentSelectorModel.InstrumentHandler,
                        this.InstrumentSelectorModel.SupportedInstrumentTypes,
                        ForexOptionStrategyTypes.None,
                        InstrumentDisplayMode.NearFutureOnlyWithWeeklies,
                        this.InstrumentSelectorModel.InstrumentDataList);

            // Replace default icon selected with one matching 
            // the category of the device supported.
            this.instrumentSelector.SetCurrentItemImageIndex(
                ClientStation.Resources.GetIconIndex(
                    UIHelper.GetCategoryIconId(
                        InstrumentData.GetInstrumentCategory(
                            this.InstrumentSelectorModel.SupportedInstrumentTypes ) ) ) );

            // Display tooltips
            this.instrumentSelector.ToolTipProvider = this.InstrumentSelectorModel.ToolTipProvider;

            // Change font of selcted instrument text
            this.SetSelectedFontSize();

            // Apply any pending setting made while control was not initialized
            if ( this._pendingInstrument != null &&
                 this._pendingInstrument != InstrumentData.NoInstrument )
            {
                // The pending value is never reset after this replay, so each later model change
                // applies it again.
                this.SetInstrument( this._pendingInstrument );
            }
        }

        /// <summary>
        /// Initializes the selector from explicit arguments instead of a model.
        /// </summary>
        private void Initialize(IShell shell,
            IInstrumentStateProvider instrumentStateProvider,
            IInstrumentHandler instrumentHandler,
            InstrumentTypes instrumentTypes,
            ForexOptionStrategyTypes strategyTypes,
            InstrumentDisplayMode displayMode,
            InstrumentDataList instruments)
        {
            // Unlike the model overload, this sets no tooltip provider or font and does not replay
            // a pending instrument.
            this.instrumentSelector.Initialize(shell, instrumentStateProvider, instrumentHandler, instrumentTypes, 
                strategyTypes, displayMode, instruments);
            
            this.instrumentSelector.SetCurrentItemImageIndex(
                ClientStation.Resources.GetIconIndex(
                    UIHelper.GetCategoryIconId(
                        InstrumentData.GetInstrumentCategory(instrumentTypes))));
        }

        /// <summary>
        /// Enlarges the font of the selected instrument text when requested.
        /// </summary>
        private void SetSelectedFontSize()
        {
            float defaultSize = this.instrumentSelector.Font.Size;
            // The selected text is drawn at 1.7 times the hosted control's current font size, for
            // example 8.25 becomes about 14.
            float increasedSize = defaultSize * 1.7f;

            // Only evaluated during Initialize, so changing UseLargeSelectedFont afterwards has no
            // effect until the model changes. The size check rules out a zero or negative base
            // size, where scaling would not enlarge the font.
            if ( this.UseLargeSelectedFont && increasedSize > defaultSize)
            {
                // Set the control's font to the increased size.
                this.instrumentSelector.SelectorFont = new System.Drawing.Font(
                    this.instrumentSelector.Font.FontFamily.Name,
                    increasedSize);
            }
        }
        #endregion
    }
}
