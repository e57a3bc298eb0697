/*
 * Keeps view model properties marked with PassthroughPropertyAttribute in step with same-named or
 * mapped properties of the module model. The constructor validates the shell and model, subscribes
 * to the model's PropertyChanged and builds one reflection-based entry per marked property. Each
 * model change is matched against those entries by model property name; the value is copied into
 * the view model and PropertyChanged is raised under the view model's own name. Disposing with
 * true unsubscribes and drops the model, and derived modules clean up through ModuleDispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Dalneza.FrontEnd.ClientStation.Module
{
    /// <summary>
    /// Base class on which all module's view model should be built.
    /// </summary>
    public partial class ModuleViewModelBase : Wpf.Mvvm.DialogViewModelBase, IModuleViewModel
    {
        /// <summary>
        /// One entry per marked property, built once in the constructor and scanned in order on
        /// every model change.
        /// </summary>
        private IList<PassthroughPropertyInformation> _passthroughPropertyInformations;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="moduleShell"></param>
        /// <param name="model"></param>
        /// <exception cref="ArgumentNullException" />
        public ModuleViewModelBase(IModuleShell moduleShell, IModuleModel model)
        {
            if (moduleShell == null)
            {
                throw new ArgumentNullException("moduleShell");
            }
            ModuleShell = moduleShell;
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            ModuleModel = model;
            // The handler is attached before registration, so the entry list must exist before the
            // model raises its first change.
            ModuleModel.PropertyChanged += new PropertyChangedEventHandler(ModuleModel_PropertyChanged);
            // This runs inside the base constructor, so GetType() already returns the derived
            // type. The derived constructor body has not run yet.
            RegisterPassthrougProperties();
        }

        #region IDisposable Members

        /// <summary>
        /// Destructor of this module.
        /// </summary>
        ~ModuleViewModelBase()
        {
            // The finalizer passes false, so the model subscription is left alone and only
            // ModuleDispose runs.
            Dispose(false);
        }

        /// <summary>
        /// Dispose of the object
        /// Inherited from IDisposable
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Class dispose
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (ModuleModel != null)
                {
                    // A fresh delegate still removes the earlier one, because delegates compare
                    // equal by target and method.
                    ModuleModel.PropertyChanged -= new PropertyChangedEventHandler(ModuleModel_PropertyChanged);
                }
                ModuleModel = null;
            }
            // Derived modules are called on both paths and must check the flag themselves.
            ModuleDispose(disposing);
        }

        /// <summary>
        /// Override points inherited modules
        /// Called from DIspose()
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void ModuleDispose(bool disposing)
        {
        }

        #endregion


        #region IDataErrorInfo

        public virtual string Error { get; set; }

        private ValidationAdapter _moduleValidation = null;

        public virtual string this[string propertyName]
        {
            get
            {
                // With no validation adapter, every property reports no error.
                if (_moduleValidation == null)
                {
                    return null;
                }
                return ModuleValidation.GetValidationString(propertyName);
            }
        }

        #endregion

        #region Refresh

        /// <summary>
        /// Derived view models can override this to refresh more than the buttons.
        /// </summary>
        public virtual void Refresh()
        {
            UpdateButtons();
        }

        #endregion

        #region Members

        protected Dalneza.FrontEnd.ClientStation.Module.IModuleShell ModuleShell { get; private set; }

        protected IModuleModel ModuleModel { get; private set; }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Event handler for when the module model property changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void ModuleModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_passthroughPropertyInformations != null)
            {
                foreach (var passthroughPropertyInformation in _passthroughPropertyInformations)
                {
                    // Entries are keyed by the model name, not the view model name. For example, a
                    // Price property mapped to LastPrice reacts to a "LastPrice" change and raises
                    // "Price".
                    if (passthroughPropertyInformation.MappedName == e.PropertyName)
                    {
                        passthroughPropertyInformation.SetViewModelValue();
                        if (passthroughPropertyInformation.ChangeNotifier != null)
                        {
                            passthroughPropertyInformation.ChangeNotifier();
                        }
                        OnPropertyChanged(passthroughPropertyInformation.Name);
                        // Only the first matching entry is updated. A second view model property
                        // mapped to the same model property is not refreshed.
                        break;
                    }
                }
            }
        }

        private void RegisterPassthrougProperties()
        {
            // Public properties of the runtime type carrying the attribute, including inherited
            // ones.
            var passthroughProperties = GetType().GetProperties().Where(prop => Attribute.IsDefined(prop, typeof(PassthroughPropertyAttribute)));
            _passthroughPropertyInformations = new List<PassthroughPropertyInformation>();
            foreach (var pi in passthroughProperties)
            {
                MethodInfo notificationMethod = null;

                // The model property name defaults to the view model's own name unless the
                // attribute gives ModelProperty.
                string mappedModelPropertyName = pi.Name;
                object[] attributes = pi.GetCustomAttributes(typeof(PassthroughPropertyAttribute), false);
                if (attributes != null && attributes.Length != 0) // Look for attribute info
                {
                    foreach (object attribute in attributes)
                    {
                        var passthoughAttribute = attribute as PassthroughPropertyAttribute;
                        if (passthoughAttribute != null)
                        {
                            var notificationMethodName = passthoughAttribute.NotificationMethodName;
                            if (!String.IsNullOrEmpty(notificationMethodName))
                            {
                                // The method is looked up on the runtime type, public or not. If
                                // no method has that name, the entry falls back to the plain
                                // setter below.
                                notificationMethod = GetType().GetMethod(notificationMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                            }
                            if (String.IsNullOrEmpty(passthoughAttribute.ModelProperty) == false)
                            {
                                mappedModelPropertyName = passthoughAttribute.ModelProperty;
                            }
                            // Only the first PassthroughPropertyAttribute on a property is read.
                            break;
                        }
                    }
                }
                var viewModelProperty = GetType().GetProperties().First(prop => prop.Name == pi.Name);
                // The model side is resolved by name on the model's runtime type at registration
                // time. The delegates then reuse these captured PropertyInfo objects.
                var modelProperty = ModuleModel.GetType().GetProperties().FirstOrDefault(prop => prop.Name == mappedModelPropertyName);

                var propertyInformation = new PassthroughPropertyInformation(pi.Name, mappedModelPropertyName);
                if (notificationMethod != null)
                {
                    // The notification method runs after the view model property has taken the new
                    // value, so it sees the updated state.
                    propertyInformation.SetViewModelValue = delegate()
                    {
                        viewModelProperty.SetValue(this, modelProperty.GetValue(ModuleModel, null), null);
                        notificationMethod.Invoke(this, null);
                    };
                }
                else
                {
                    propertyInformation.SetViewModelValue = delegate()
                    {
                        viewModelProperty.SetValue(this, modelProperty.GetValue(ModuleModel, null), null);

                    };
                }
                // This copies in the opposite direction, from the view model property back to the
                // model.
                propertyInformation.SetModelValue = delegate()
                {
                    modelProperty.SetValue(ModuleModel, viewModelProperty.GetValue(this, null), null);
                };
                _passthroughPropertyInformations.Add(propertyInformation);
            }
        }

        /// <summary>
        /// Pairs the view model property name with its mapped model name, together with the
        /// delegates that copy values between the two.
        /// </summary>
        private class PassthroughPropertyInformation
        {
            public PassthroughPropertyInformation(String name, String mappedName)
            {
                Name = name;
                MappedName = mappedName;
            }
            public Action ChangeNotifier { get; private set; }
            public String MappedName { get; private set; }
            public String Name { get; private set; }
            public Action SetModelValue { get; set; }
            public Action SetViewModelValue { get; set; }
        }

        #endregion
    }
}
