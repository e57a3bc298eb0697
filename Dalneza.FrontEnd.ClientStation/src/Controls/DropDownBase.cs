using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
    public class DropDownBase : Form, IDropDownBase
    {
        /// <summary>
        /// Shared empty argument array for the BeginInvoke calls that pass no parameters, so a new
        /// array is not built for each queued call.
        /// </summary>
        private static readonly object[] s_emptyArgs = new object[0];

        /// <summary>
        /// Matches CloseDropDown so the close can be queued through BeginInvoke with the reason as
        /// its single argument.
        /// </summary>
        protected delegate void CloseDropDownDelegate(DropDownCloseReason reason);

        private bool _sendingActivateMessage;
        private DropDownMessageFilter _messageFilter;
        private IContainer components;

        public DropDownBase()
        {
            // init properties:
            OperatingSystem os = Environment.OSVersion;
            // Evaluated on every construction but stored in a static, so all instances share the
            // value from the last one built.
            IsDropShadowSupported = 
                os.Platform == PlatformID.Win32NT && // Win32NT is actually win2k+
                os.Version.CompareTo(new Version(5, 1, 0, 0)) >= 0; // version 5.1 = xp, so this is xp+

            // by default drop shadow is on
            UseDropShadow = true;

            // initialize the desginer stuff            
            InitializeComponent();
        }

        // we want to set this just once in the constructor, and never change it!
        private static bool IsDropShadowSupported { get; set; }

        /// <summary>Forces the window to draw a shadow if the OS supports it.</summary>
        protected override CreateParams CreateParams
        {
            get
            {
                // Class style that makes the window manager draw a shadow around the window.
                const int CsDropShadow = 0x00020000;

                CreateParams createParams = base.CreateParams;

                // Popup and no-activate styles are skipped in the designer so the form can still
                // be edited as a normal window.
                if (!DesignMode)
                {
                    // make it a popup window
                    createParams.Style |= unchecked((int)0x80000000); // WS_POPUP

                    // don't activate the window when it is shown
                    createParams.ExStyle |= unchecked((int)0x08000000); // WS_EX_NOACTIVATE

                    // The class style is read when the handle is created, so changing
                    // UseDropShadow later has no effect on a window that already exists.
                    if (UseDropShadow && IsDropShadowSupported)
                    {
                        createParams.ClassStyle |= CsDropShadow;
                    }
                }

                return createParams;
            }
        }

        protected virtual bool ShouldFitOnScreen 
        {
            get { return false; }
        }

        [Category("Appearance")]
        [DefaultValue(true)]
        public bool UseDropShadow { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Control ClientControl { get; private set; }

        public event EventHandler<DropDownClosedEventArgs> DropDownClosed;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Owner events are hooked in OnLoad and must be unhooked here, or the owner keeps
                // this disposed form alive and calls into it.
                if (Owner != null)
                {
                    // unhook from the owner's events
                    Owner.Deactivate -= OwnerDeactivate;
                    Owner.LocationChanged -= OwnerLocationChanged;
                    Owner.SizeChanged -= OwnerSizeChanged;
                }

                if (ClientControl != null)
                {
                    ClientControl.LostFocus -= ClientControlLostFocus;
                    ClientControl.Disposed -= ClientControlDisposed;
                    ClientControl = null;
                }

                // The filter is process-wide; if it is not removed it keeps routing messages to a
                // disposed popup.
                if (_messageFilter != null)
                {
                    System.Windows.Forms.Application.RemoveMessageFilter(_messageFilter);
                    _messageFilter = null;
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        public virtual bool KeysFromMaster(Keys key)
        {
            // We're not interested in any of the keys for now.
            return false;
        }

        public virtual MessageHandleMapping[] GetMessageHandleMap()
        {
            return null;
        }

        public void ShowDropDown(Control positionControl)
        {
            // Uses the current Size as the desired size, so a popup shown this way keeps its size
            // unless it is narrower than the control.
            ShowDropDown(positionControl, positionControl, Size);
        }

        public void ShowDropDown(Control clientControl, Control positionControl, Size desiredSize)
        {
            if (clientControl == null)
            {
                throw new ArgumentNullException("clientControl");
            }

            if (positionControl == null)
            {
                throw new ArgumentNullException("positionControl");
            }

            // A second show while visible would hook owner events and add another message filter,
            // so it is rejected.
            if (ControlIsVisible())
            {
                throw new InvalidOperationException("Popup already visible");
            }

            // figure out where this control is
            // position this control just under the positioning control
            var rect = new Rectangle(positionControl.Location, positionControl.Size);
            // The location is relative to the parent; without this conversion a nested control
            // would place the popup at the wrong screen position.
            if (positionControl.Parent != null)
            {
                rect = positionControl.Parent.RectangleToScreen(rect);
            }

            PlaceOnScreen(desiredSize, rect);

            // The owner is resolved before ClientControl is set; OnLoad, run from ShowUI, needs
            // both Owner and ClientControl.
            Form owner = FindProperOwnerForm(clientControl);

            ClientControl = clientControl;

            // show the ui
            ShowUI(owner);
        }

        public void ShowDropDown(Control clientControl, Rectangle positionRectangle, Size desiredSize)
        {
            if (clientControl == null)
            {
                throw new ArgumentNullException("clientControl");
            }

            if (ControlIsVisible())
            {
                throw new InvalidOperationException("Popup already visible");
            }

            PlaceOnScreen(desiredSize, positionRectangle);

            Form owner = FindProperOwnerForm(clientControl);

            // This overload uses the popup itself as ClientControl, so focus and click checks only
            // look at the popup's own tree.
            ClientControl = this;

            // show the ui
            ShowUI(owner);
        }

        /// <summary>
        /// Virtual wrappers around the window state let derived classes replace Form behaviour
        /// without creating a real window.
        /// </summary>
        protected internal virtual bool ControlIsHandleCreated()
        {
            return IsHandleCreated;
        }

        protected internal virtual bool ControlIsVisible()
        {
            return Visible;
        }

        protected internal virtual void ShowUI(Form owner)
        {
            Show(owner);
        }

        protected internal virtual Rectangle GetScreenBounds(Size size, Point location)
        {
            return Screen.GetWorkingArea(new Rectangle(location, size));
        }


        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!DesignMode)
            {
                // Throws if the form has no owner; ShowUI passes the owner found at show time.
                SetupOwnerEvents(Owner);

                ClientControl.LostFocus += ClientControlLostFocus;
                ClientControl.Disposed += ClientControlDisposed;

                _messageFilter = new DropDownMessageFilter(this);
                System.Windows.Forms.Application.AddMessageFilter(_messageFilter);
            }
        }

        protected internal virtual void SetupOwnerEvents(Form owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }

            owner.LocationChanged += OwnerLocationChanged;
            owner.SizeChanged += OwnerSizeChanged;
            owner.Deactivate += OwnerDeactivate;
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);

            // Deferred because focus has not yet moved to its new target while LostFocus is being
            // raised; checking at once would close the popup while focus moves inside it.
            BeginInvoke(new MethodInvoker(CheckFocus), s_emptyArgs);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            bool cancel = false;

            // Marked handled before the base call so handlers further on can see the Escape was
            // consumed; the close runs after them.
            if (e.KeyCode == Keys.Escape)
            {
                e.Handled = true;
                cancel = true;
            }

            base.OnKeyDown(e);

            if (cancel)
            {
                CloseDropDown(DropDownCloseReason.Cancelled);
            }
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);

            // Close Dropdown only if no other window was activated
            BeginInvoke(new MethodInvoker(CheckActivation), s_emptyArgs);

            // Check again for focus after a bit of time has passed
            BeginInvoke(new MethodInvoker(CheckFocus), s_emptyArgs);
        }

        protected override void WndProc(ref Message m)
        {
            if (DesignMode)
            {
                base.WndProc(ref m);
                return;
            }

            // Handles window activation for dropped-down window.
            if (m.Msg == NativeMethods.WM_NCACTIVATE)
            {
                WmNCActivate(ref m);
                return;
            }

            // Handles application activation for dropped-down window.
            if (m.Msg == NativeMethods.WM_ACTIVATEAPP)
            {
                WmActivateApp(ref m);
                return;
            }

            // Handles alt-F4 system command. 
            if (m.Msg == NativeMethods.WM_SYSCOMMAND)
            {
                WmSysCommand(ref m);
                return;
            }

            base.WndProc(ref m);
        }

        protected internal void CloseDropDown(DropDownCloseReason reason)
        {
            // Guards against repeated closes: queued close requests can arrive after the popup is
            // already closed or disposed, and those return without raising DropDownClosed again.
            if (IsDisposed || !ControlIsHandleCreated() || !ControlIsVisible())
            {
                return;
            }

            // Raised before Close so listeners still see a live popup; DropDownHandler disposes
            // the popup in this handler.
            OnDropDownClosed(new DropDownClosedEventArgs(reason));

            Close();
        }

        protected virtual void OnDropDownClosed(DropDownClosedEventArgs args)
        {
            DropDownClosed.SafeInvoke(this, args);
        }

        /// <summary>Called when there was a click registered that's not in our tree.</summary>
        /// <param name="hWnd">HWND of the window that was clicked.</param>
        protected internal void OnExternalMouseClick(IntPtr hWnd)
        {
            // Close dropdown only if the current popup window and ClientControl haven't been clicked
            if (!ContainsWindowHandle(this, hWnd) && !ContainsWindowHandle(ClientControl, hWnd))
            {
                CloseDropDown(DropDownCloseReason.Cancelled);
            }
        }

        protected internal void OnSysKey(Message msg)
        {
            // Close dropdown only if the message is not for the current popup window or ClientControl
            if (!ContainsWindowHandle(this, msg.HWnd) && !ContainsWindowHandle(ClientControl, msg.HWnd))
            {
                CloseDropDown(DropDownCloseReason.Cancelled);
            }
        }

        protected internal void ClientControlDisposed(object sender, EventArgs e)
        {
            CloseDropDown(DropDownCloseReason.Cancelled);
        }

        protected internal void ClientControlLostFocus(object sender, EventArgs e)
        {
            BeginInvoke(new MethodInvoker(CheckFocus), s_emptyArgs);
        }

        protected internal void OwnerLocationChanged(object sender, EventArgs e)
        {
            // call close popup through a delegate
            BeginInvoke(new CloseDropDownDelegate(CloseDropDown), DropDownCloseReason.Cancelled);
        }

        protected internal void OwnerSizeChanged(object sender, EventArgs e)
        {
            // call close popup through a delegate
            BeginInvoke(new CloseDropDownDelegate(CloseDropDown), DropDownCloseReason.Cancelled);
        }

        protected internal void OwnerDeactivate(object sender, EventArgs e)
        {
            // Close Dropdown only if no other window was activated
            BeginInvoke(new MethodInvoker(CheckActivation), s_emptyArgs);
        }

        protected internal void CheckFocus()
        {
            // Closes when the client control is gone or hidden, or when focus is in neither the
            // client control nor the popup.
            if (!CheckClientControl() || (!ClientControl.ContainsFocus && !ContainsFocus))
            {
                CloseDropDown(DropDownCloseReason.Cancelled);
            }
        }

        protected internal bool CheckOwner()
        {
            return Owner != null && !Owner.IsDisposed && Owner.Visible;
        }

        protected internal bool CheckClientControl()
        {
            return ClientControl != null && !ClientControl.IsDisposed && ClientControl.Visible;
        }

        protected internal void CheckActivation()
        {
            Form activeWindow = ActiveForm;
            // Stays open only while the owner or the popup itself is the active form.
            if (!CheckOwner() || (activeWindow != Owner && activeWindow != this))
            {
                CloseDropDown(DropDownCloseReason.Cancelled);
            }
        }

        private void PlaceOnScreen(Size desiredSize, Rectangle positionControlRectangle)
        {
            // try to place it under the specified control
            var location = new Point(
                positionControlRectangle.Left, 
                positionControlRectangle.Top + positionControlRectangle.Height);

            // Starts from the current size; desiredSize overrides each dimension only when it is
            // positive.
            Size size = Size;

            if (desiredSize.Width > 0)
            {
                size.Width = desiredSize.Width;
            }
            // If no desired width is set expand the dropdown to at least the size of the control (MAINT-3392)
            else if (positionControlRectangle.Width > size.Width)
            {
                size.Width = positionControlRectangle.Width;
            }

            if (desiredSize.Height > 0)
            {
                size.Height = desiredSize.Height;
            }

            // determine if the form fits under the control, or if it needs to be placed above

            // get all the info
            Rectangle workingArea = GetScreenBounds(size, location);

            // if it's over the bounds - place it above
            if (location.Y + size.Height > workingArea.Bottom)
            {
                // move the Y position up, showing above the control.
                int newY = positionControlRectangle.Top - size.Height;

                // this is only applicable if it will show above the screen top
                // then it will be left in the old position (under the input line)
                // if it fits, move it up
                if (newY > workingArea.Top)
                {
                    location.Y = newY;
                }
                else if (ShouldFitOnScreen)
                {
                    // no where else to show it
                    location.Y = workingArea.Top;
                }                
            }

            // Horizontal clamping applies only when ShouldFitOnScreen is true, and the left edge
            // wins when the popup is wider than the work area.
            if (ShouldFitOnScreen)
            {
                // determine if the form will even fit horizontally
                // and if it does - adjust the X point left or right so the window fits onscreen horz
                if (location.X < workingArea.Left)
                {
                    location.X = workingArea.Left;
                }
                else if (location.X + size.Width > workingArea.Right)
                {
                    location.X = workingArea.Right - size.Width;
                }
            }

            // Location is set before Size, and both are set after the placement is worked out, so
            // the window is only moved once the final numbers are known.
            Location = location;
            Size = size;
        }

        private void WmSysCommand(ref Message m)
        {
            base.WndProc(ref m);
        }

        private void WmActivateApp(ref Message m)
        {
            // WP_LOSINGACTIVATION
            if (m.WParam == IntPtr.Zero)
            {
                CloseDropDown(DropDownCloseReason.Cancelled);
            }

            base.WndProc(ref m);
        }

        private void WmNCActivate(ref Message m)
        {
            // WP_GAININGACTIVATION
            if (m.WParam != IntPtr.Zero)
            {
                // The flag stops recursion: sending WM_NCACTIVATE to the owner can cause another
                // activation message before this one returns.
                if (!_sendingActivateMessage && Owner != null)
                {
                    _sendingActivateMessage = true;
                    try
                    {
                        // Keeps the owner's title bar drawn as active while the popup takes
                        // activation.
                        NativeMethods.SendMessage(Owner.Handle, NativeMethods.WM_NCACTIVATE, (IntPtr)1, new IntPtr(-1));
                    }
                    finally
                    {
                        _sendingActivateMessage = false;
                    }
                }

                // Calls the default procedure directly, skipping the Form handling of activation
                // for the popup.
                DefWndProc(ref m);
                return;
            }

            base.WndProc(ref m);
        }

        private Form FindProperOwnerForm(Control clientControl)
        {
            // Falls back to the active module's parent form when the client control is not hosted
            // in a Form.
            return (clientControl.TopLevelControl as Form ?? UIHelper.FindTheActiveModulesParentForm());
        }

        protected internal virtual bool ContainsWindowHandle(Control c, IntPtr hWnd)
        {
            // A control without a handle cannot own any window, so its children are not searched.
            if (!c.IsHandleCreated)
            {
                return false;
            }

            // Mono keeps a control's own inner windows (the rows of a list view, its scroll bars) out of Controls:
            // such a window is c's when the control it belongs to has c as its parent (the children are searched below).
            Control clicked = Control.FromChildHandle(hWnd);
            if (hWnd == c.Handle || (clicked != null && clicked.Parent == c))
            {
                return true;
            }

            if (c.Controls != null)
            {
                foreach (Control child in c.Controls)
                {
                    if (ContainsWindowHandle(child, hWnd))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(120F, 120F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(267, 246);
            ControlBox = false;
            // A thin border and no caption, as Windows draws a captionless tool window (Mono captions every tool window).
            FormBorderStyle = FormBorderStyle.FixedSingle;
            KeyPreview = true;
            Margin = new Padding(4, 4, 4, 4);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DropDownBase";
            ShowIcon = true;
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Hide;
            StartPosition = FormStartPosition.Manual;
            ResumeLayout(false);
        }
    }
}
