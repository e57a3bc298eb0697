using System;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Structures a settings control for a specific module. Used in many places since for example the Client Station 2 Settings dialog.
    /// </summary>
    /// <remarks>
    /// UIElement can be typed to be the UI element that fits the purpose, eg. a Panel.
    /// This enables type-safe access to the UIElement instead of just getting a ”control” in return.
    /// 
    /// Controls can easily be implemented using GUI Designer. Simply change the inheritence from UserControl to ModuleSettingControl.
    /// Require all methods to be implemented by declaration then. You can also use your own implementation of
    /// IModuleSettingControl but that requires Dalneza.FrontEnd.Modules be included in your project.
    /// </remarks>
    public interface IModuleSettingControl<out TUIElement> where TUIElement : class
    {
        /// <summary>
        /// Stores the data changed event handler.
        /// </summary>
        event EventHandler<EventArgs> DataChanged;

        /// <summary>
        /// Gets or sets the caption presented on the dialog tabs for the control.
        /// </summary>
        string TabCaption { get; set; }

        /// <summary>
        /// Gets whether any changes has been made that should be stored.
        /// </summary>
        bool HasChanges { get; }

        /// <summary>
        /// Returns the User Interface object (such as a panel) containing the visual controls.
        /// </summary>
        TUIElement UIElement { get; }

        /// <summary>
        /// Handles UIElement and synchronizes it with internal data.
        /// Typically set a number of fields to loaded data.
        /// </summary>
        void InitUIFromData();

        /// <summary>
        /// Saves the current state of the UI element (often visual controls) to an (internal) data object.
        /// </summary>
        void WriteUIValuesToData();
    }
}
