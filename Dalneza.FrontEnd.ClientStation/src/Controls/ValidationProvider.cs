/*
 * Shows validation messages next to WinForms controls through three ErrorProviders, one each for
 * errors, warnings and info. Entries come from the Validator's current result when a Validator is
 * set, otherwise from ValidationResult. They are routed to controls by a source-name mapping, and
 * unmatched sources fall back to the control mapped under PropertyNameUnmapped.
 * UpdateValidationStatus recomputes every mark on each trigger: a validator event, a new mapping,
 * enabling, or EndInit. Between BeginInit and EndInit, and while IsEnabled is false, no marks are
 * drawn.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{

    /// <summary>
    /// Визуальная подпись ошибок контролов
    /// </summary>
    public class ValidationProvider : Component, ISupportInitialize
    {
        /// <summary>
        /// Свойство являющееся не учтенным
        /// </summary>
        public const string PropertyNameUnmapped = "Unmapped";

        /// <summary>
        /// Maps a source name to a control; several names may point at one control, and AddMapping
        /// replaces the control for a name already present.
        /// </summary>
        private readonly Dictionary<string, Control> _propertyMapping = new Dictionary<string, Control>();
        /// <summary>
        /// When non-null, its ValidationResult is used instead of _validationResult, and its change
        /// event drives redraws.
        /// </summary>
        private IValidator _validator;
        private IValidationResult _validationResult;

        private bool _isEnabled = true;
        /// <summary>
        /// True between BeginInit and EndInit; UpdateValidationStatus does nothing while it is set.
        /// </summary>
        private bool _initializing;
        private IContainer components;
        private ErrorProvider errorProvider;
        private ErrorProvider warningProvider;
        private ErrorProvider infoProvider;
        /// <summary>
        /// The errorProvider icon as created; Dispose compares each provider's icon to it to tell
        /// cloned icons from this one.
        /// </summary>
        private Icon _defaultIcon;

        /// <summary>
        /// Инициализация компонента
        /// </summary>
        public ValidationProvider() : this(null) { }
        /// <summary>
        /// Инициализация компонента
        /// </summary>
        public ValidationProvider(IContainer container)
        {
            // Registering with the container lets it dispose this component along with its other
            // components.
            if (container != null)
            {
                container.Add(this);
            }

            this.InitializeComponent();
            // Captured before any SetIcons call can replace the icon.
            _defaultIcon = this.errorProvider.Icon;
        }

        /// <summary>
        /// Освобождение ресурсов
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Frees the icons cloned in SetIcons before the container
                // disposes the providers themselves; the shared default icon is left alone.
                if (this.errorProvider.Icon != _defaultIcon) this.errorProvider.Icon.Dispose();
                if (this.infoProvider.Icon != _defaultIcon) this.infoProvider.Icon.Dispose();
                if (this.warningProvider.Icon != _defaultIcon) this.warningProvider.Icon.Dispose();

                // components owns the three providers created in InitializeComponent, so this
                // disposes them too.
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Получает или устанавливает признак, должна ли компоненувыводить ошибки
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                // Marks are cleared on every change but redrawn only when turning on, so disabling
                // leaves all mapped controls blank.
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    ClearValidationStatus();
                    if (_isEnabled) UpdateValidationStatus();
                }
            }
        }

        /// <summary>
        /// Получает или задает объект, реализующий интерфейс <see cref="IValidator"/>, который сообщает результат валидации
        /// при изменении своего состояния.
        /// </summary>
        /// <value>Упомянутый объект.</value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IValidator Validator
        {
            get { return _validator; }
            set
            {
                if (_validator != value)
                {
                    // Detaching first stops the old validator from triggering redraws after it is
                    // replaced.
                    if (_validator != null)
                    {
                        _validator.ValidationResultChanged -= Validator_ValidationResultChanged;
                    }
                    _validator = value;
                    if (_validator != null)
                    {
                        _validator.ValidationResultChanged += Validator_ValidationResultChanged;
                    }
                    // Clearing before updating removes marks left from the previous validator's
                    // entries.
                    ClearValidationStatus();
                    UpdateValidationStatus();
                }
            }
        }

        /// <summary>
        /// Получает или задает результат валидации.
        /// </summary>
        /// <value>Значение, определяющее статус и сообщения валидации.</value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IValidationResult ValidationResult
        {
            get { return _validationResult; }
            set
            {
                // There is no change check, so every assignment redraws. While a Validator is set
                // the value is stored but not shown, since the validator's result takes
                // precedence.
                _validationResult = value;
                UpdateValidationStatus();
            }
        }

        /// <summary>
        /// Each non-null icon is cloned so the provider holds its own copy, which Dispose frees; a
        /// null argument keeps that provider's current icon.
        /// </summary>
        public void SetIcons(Icon errorIcon, Icon warnIcon, Icon infoIcon)
        {
            if (errorIcon != null)
            {
                errorProvider.Icon = (Icon)errorIcon.Clone();
            }
            if (warnIcon != null)
            {
                warningProvider.Icon = (Icon)warnIcon.Clone();
            }
            if (infoIcon != null)
            {
                infoProvider.Icon = (Icon)infoIcon.Clone();
            }
        }

        /// <summary>
        /// Добавляет сопоставление свойства контроллу
        /// </summary>
        /// <param name="source">Имя свойства контроллера</param>
        /// <param name="c">Контролл</param>
        /// <param name="iconAlignment">Where the error icon should be placed in relation to the control.</param>
        /// <param name="iconPadding">How much space to put between the control and the icon.</param>
        public void AddMapping(string source, Control c, ErrorIconAlignment iconAlignment = ErrorIconAlignment.MiddleLeft, int iconPadding = 2)
        {
            // Indexer assignment adds or overwrites, so mapping the same name twice keeps the last
            // control.
            _propertyMapping[source] = c;
            if (errorProvider != null)
            {
                // The same alignment and padding go to all three providers, so the icon stays in
                // one place whatever the severity.
                errorProvider.SetIconAlignment(c, iconAlignment);
                errorProvider.SetIconPadding(c, iconPadding);
            }
            if (warningProvider != null)
            {
                warningProvider.SetIconAlignment(c, iconAlignment);
                warningProvider.SetIconPadding(c, iconPadding);
            }
            if (infoProvider != null)
            {
                infoProvider.SetIconAlignment(c, iconAlignment);
                infoProvider.SetIconPadding(c, iconPadding);
            }
            // Redraws at once so entries already reported for this source appear on the new
            // control.
            UpdateValidationStatus();
        }

        /// <summary>
        /// Очищение списка сопоставления
        /// </summary>
        public void ClearMapping()
        {
            // Each provider's Clear removes all of its marks. No redraw follows, so marks return
            // only after later mappings and updates.
            _propertyMapping.Clear();
            errorProvider.Clear();
            warningProvider.Clear();
            infoProvider.Clear();
        }

        /// <summary>
        /// Удаление сопоставления
        /// </summary>
        public void RemoveMapping(string property, Control c)
        {
            // An unknown name does nothing. The marks cleared are those on c as passed, and no
            // redraw follows, so other names mapped to the same control show again only on the
            // next update.
            if (_propertyMapping.ContainsKey(property))
            {
                _propertyMapping.Remove(property);
                errorProvider.SetError(c, "");
                warningProvider.SetError(c, "");
                infoProvider.SetError(c, "");
            }
        }

        /// <summary>
        /// Проверка наличия сопоставления
        /// </summary>
        public bool ContainsMapping(string property)
        {
            return _propertyMapping.ContainsKey(property);
        }

        [DefaultValue(null)]
        public ContainerControl ContainerControl
        {
            // The getter always returns null; the setter only forwards the value to each provider,
            // which uses it as its parent container.
            get { return null; }
            set
            {
                if (errorProvider != null)
                {
                    errorProvider.ContainerControl = value;
                }
                if (warningProvider != null)
                {
                    warningProvider.ContainerControl = value;
                }
                if (infoProvider != null)
                {
                    infoProvider.ContainerControl = value;
                }
            }
        }

        /// <summary>
        /// Only the setter is overridden. When the component is sited in a designer, the root
        /// component being designed, if it is a ContainerControl, becomes the providers' container.
        /// </summary>
        public override ISite Site
        {
            set
            {
                base.Site = value;
                if (value != null)
                {
                    IDesignerHost host = value.GetService(typeof(IDesignerHost)) as IDesignerHost;
                    if (host != null)
                    {
                        ContainerControl c = host.RootComponent as ContainerControl;
                        if (c != null)
                        {
                            ContainerControl = c;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passing an empty string to SetError removes a provider's icon, and each of these helpers
        /// does this for every mapped control.
        /// </summary>
        private void ClearValidationStatus()
        {
            ClearErrors();
            ClearWarnings();
            ClearInfo();
        }

        private void ClearErrors()
        {
            if (errorProvider != null)
            {
                foreach (Control c in _propertyMapping.Values)
                {
                    errorProvider.SetError(c, "");
                }
            }
        }

        private void ClearWarnings()
        {
            if (warningProvider != null)
            {
                foreach (Control c in _propertyMapping.Values)
                {
                    warningProvider.SetError(c, "");
                }
            }
        }

        private void ClearInfo()
        {
            if (infoProvider != null)
            {
                foreach (Control c in _propertyMapping.Values)
                {
                    infoProvider.SetError(c, "");
                }
            }
        }

        private void UpdateValidationStatus()
        {
            if (!_initializing && _isEnabled)
            {
                // получаем список контроллов с ошибками
                var controlStatuses = new Dictionary<Control, List<IValidationInfo>>();

                // The validator's result wins over the directly set one.
                var validationResult = _validator != null ? _validator.ValidationResult : _validationResult;
                if (validationResult != null)
                {
                    foreach (IValidationInfo vi in validationResult.ValidationEntries)
                    {
                        Control c;
                        // An entry whose source isn't mapped goes to the PropertyNameUnmapped
                        // control; if that name isn't mapped either, the entry is dropped.
                        _propertyMapping.TryGetValue(vi.Source, out c);
                        if (c == null)
                        {
                            _propertyMapping.TryGetValue(PropertyNameUnmapped, out c);
                        }
                        if (c != null)
                        {
                            if (!controlStatuses.ContainsKey(c))
                            {
                                controlStatuses.Add(c, new List<IValidationInfo>());
                            }
                            // The list empties only when the new entry outranks something already
                            // in it. For [A] with A.Status < B.Status, adding B gives [B]; adding
                            // A after that gives [B, A], since nothing in the list is lower than
                            // A.
                            if (controlStatuses[c].Any(ci => ci.Status < vi.Status))
                            {
                                controlStatuses[c].Clear();
                            }
                            controlStatuses[c].Add(vi);
                        }
                    }
                }
                // сбрасываем ошибки контроллов без ошибок
                foreach (Control c in _propertyMapping.Values)
                {
                    // Only providers that currently show text are reset, so controls whose marks
                    // are already empty get no SetError calls.
                    if (!controlStatuses.ContainsKey(c))
                    {
                        if (errorProvider != null &&
                            !string.IsNullOrEmpty(errorProvider.GetError(c)))
                        {
                            errorProvider.SetError(c, "");
                        }
                        if (warningProvider != null &&
                            !string.IsNullOrEmpty(warningProvider.GetError(c)))
                        {
                            warningProvider.SetError(c, "");
                        }
                        if (infoProvider != null &&
                            !string.IsNullOrEmpty(infoProvider.GetError(c)))
                        {
                            infoProvider.SetError(c, "");
                        }
                    }
                    else
                    {
                        // The list's first entry decides which single provider keeps its mark; the
                        // other two are emptied.
                        IValidationInfo ctrl = controlStatuses[c].First();
                        if (errorProvider != null &&
                            ctrl.Status != ValidationStatus.Error &&
                             !string.IsNullOrEmpty(errorProvider.GetError(c)))
                        {
                            errorProvider.SetError(c, "");
                        }
                        if (warningProvider != null &&
                            ctrl.Status != ValidationStatus.Warning &&
                            !string.IsNullOrEmpty(warningProvider.GetError(c)))
                        {
                            warningProvider.SetError(c, "");
                        }
                        if (infoProvider != null &&
                            ctrl.Status != ValidationStatus.Info &&
                            !string.IsNullOrEmpty(infoProvider.GetError(c)))
                        {
                            infoProvider.SetError(c, "");
                        }
                    }
                }
                // выводим ошибки
                foreach (Control c in controlStatuses.Keys)
                {
                    // For an error only the first message is shown; warnings and info show the
                    // whole list.
                    IValidationInfo info = controlStatuses[c].First();
                    if (info.Status == ValidationStatus.Error && errorProvider != null)
                    {
                        string error = errorProvider.GetError(c);
                        // Skips the call when the displayed text is already the same.
                        if (error != info.Message)
                        {
                            errorProvider.SetError(c, info.Message);
                        }
                    }
                    else
                    {
                        ErrorProvider _provider = null;
                        if (info.Status == ValidationStatus.Warning && warningProvider != null)
                        {
                            _provider = warningProvider;
                        }
                        else if (info.Status == ValidationStatus.Info && infoProvider != null)
                        {
                            _provider = infoProvider;
                        }
                        else
                        {
                            return;
                        }
                        //из за того что только одна подсказка отображается, выводим все сообщения сразу
                        string error = _provider.GetError(c);
                        // counter rises inside the Select lambda, which string.Join walks once, so
                        // messages "a" and "b" become "1) a" and "2) b" on separate lines.
                        var counter = 0;
                        //если сообщение одно, то так и выводим
                        var newError = controlStatuses[c].Count() == 1 ? info.Message : string.Join(Environment.NewLine, controlStatuses[c].Select(info2 => String.Format("{0}) {1}", ++counter, info2.Message)));

                        if (error != newError)
                        {
                            _provider.SetError(c, newError);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raised by the current validator; the redraw reads its ValidationResult again.
        /// </summary>
        private void Validator_ValidationResultChanged(object sender, EventArgs e)
        {
            UpdateValidationStatus();
        }

        #region ISupportInitialize implementation

        /// <summary>
        /// Forwarded to the three providers so their own initialization is batched with this
        /// component's.
        /// </summary>
        public void BeginInit()
        {
            _initializing = true;
            ((ISupportInitialize)this.errorProvider).BeginInit();
            ((ISupportInitialize)this.warningProvider).BeginInit();
            ((ISupportInitialize)this.infoProvider).BeginInit();
        }


        public void EndInit()
        {
            // Cleared before the update, which would otherwise return early; the single redraw
            // then applies everything set during initialization.
            _initializing = false;
            ((ISupportInitialize)this.errorProvider).EndInit();
            ((ISupportInitialize)this.warningProvider).EndInit();
            ((ISupportInitialize)this.infoProvider).EndInit();
            UpdateValidationStatus();
        }

        #endregion

        /// <summary>
        /// Creates the three providers inside components, which Dispose frees, and sets them never
        /// to blink so icons stay still.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.warningProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.infoProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.warningProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.infoProvider)).BeginInit();
            // 
            // errorProvider
            // 
            this.errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            // 
            // warningProvider
            // 
            this.warningProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            // 
            // infoProvider
            // 
            this.infoProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.warningProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.infoProvider)).EndInit();

        }
    }
}
