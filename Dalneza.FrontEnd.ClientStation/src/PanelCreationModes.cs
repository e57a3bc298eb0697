using System;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Indicates the layout of a panel.
    /// </summary>
    /// <remarks>
    /// Even if the panel is <b>docked</b> it will be <b>FLOATING</b> as long as isn't docked elsewhere.
    /// </remarks>
    [Flags]
    public enum PanelCreationModes
    {
        /// <summary>
        /// The panel will be floating in the middle of the screen.
        /// </summary>
        Floating = 1,
        /// <summary>
        /// The panel will be docked on top of the main window.
        /// </summary>
        DockRight = 2,
        /// <summary>
        /// The panel will be docked on top of the left window.
        /// </summary>
        DockLeft = 4,
        /// <summary>
        /// The panel will be docked on top of the top window.
        /// </summary>
        DockTop = 8,
        /// <summary>
        /// The panel will be docked on top of the bottom window.
        /// </summary>
        DockBottom = 16,
        /// <summary>
        /// The panel will be a document of the paneltabs.
        /// </summary>
        DockAsDocument = 32,
        /// <summary>
        /// The panel will be floating and presented on a stack in the middle of the screen.
        /// </summary>
        Docked = 64,
        /// <summary>
        /// The panel will be maximized to fullscreen.
        /// </summary>
        FullScreen = 128,
        /// <summary>
        /// The panel will be Floating and docked on the right side afterwards.
        /// </summary>
        Floating_ToDockRight = 3,
        /// <summary>
        /// The panel will be Floating and docked on the left side afterwards.
        /// </summary>
        Floating_ToDockLeft = 5,
        /// <summary>
        /// The panel will be Floating and docked on the top afterwards.
        /// </summary>
        Floating_ToDockTop = 9,
        /// <summary>
        /// The panel will be Floating and docked on the bottom afterwards.
        /// </summary>
        Floating_ToDockBottom = 17,
        /// <summary>
        /// The panel will be docked on right with knowledge that it is already "Docked"
        /// </summary>
        Docked_Right = 66,
        /// <summary>
        /// The panel will be docked on light with knowledge that it is already "Docked"
        /// </summary>
        Docked_Left = 68,
        /// <summary>
        /// The panel will be docked on top with knowledge that it is already "Docked"
        /// </summary>
        Docked_Top = 72,
        /// <summary>
        /// The panel will be docked on bottom with knowledge that it is already "Docked"
        /// </summary>
        Docked_Bottom = 80,

        // Further members the callers use.
        DockDown = DockBottom,
        DockNone = 0,
        DockUp = DockTop,
        Document = DockAsDocument,
        Temporary = 0x100,
        WithoutSecondaryIcon = 0x200,
    }
}
