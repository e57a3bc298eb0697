/*
 * Connects an input control to a dropdown form that is created only when needed. MakePals binds an
 * InputListener to the input control's window handle and points the Enter message filter at that
 * same handle. When the listener raises Activate, ShowDropDown builds the form through the creator
 * delegate, hooks its close and focus events, gives it to the listener as the target for pass-on
 * keys and shows it under the position control. When the form raises DropDownClosed, CleanUp
 * unhooks and disposes it and the listener stops forwarding. MakePals must run before the first
 * Activate, because ShowDropDown reads _inputListener, _rat.Handle and _dropDownCreator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public class DropDownHandler : IDisposable, IDropDownHandler
    {
        /// <summary>
        /// Holds the requested value. The Enter filter itself is turned on only while a dropdown
        /// exists.
        /// </summary>
        private bool _captureAcceptButton;
        private bool _activateOnKeyboard;
        private System.Drawing.ContentAlignment _dropDownAlignment = System.Drawing.ContentAlignment.BottomLeft;
        private DropDownBase _dropDown;
        private DropDownCreatorDelegate _dropDownCreator;

        private Control _input;
        private Control _position;
        private InputListener _inputListener; 
        /// <summary>
        /// Message filter that raises EnterCaptured for the input control's handle. It is
        /// registered for the whole application from the constructor until Dispose.
        /// </summary>
        private EnterRat _rat;

        private List<Keys> _passOnKeys;

        public DropDownHandler()
        {
            Application.AddMessageFilter(_rat = new EnterRat());
            _rat.EnterCaptured += EnterRatEnterCaptured;

            _activateOnKeyboard = true;
        }

        public void Dispose()
        {
            // Releases the listener's handle, then unregisters the filter, then disposes any open
            // dropdown.
            if (_inputListener != null)
            {
                _inputListener.ReleaseHandle();
                _inputListener = null;
            }

            if (_rat != null)
            {
                _rat.EnterCaptured -= EnterRatEnterCaptured;
                Application.RemoveMessageFilter(_rat);
                _rat = null;
            }

            if (_dropDown != null)
            {
                CleanUp(ref _dropDown);
            }
        }

        public bool CaptureAcceptButton
        {
            get { return _captureAcceptButton; }
            // The filter is enabled only if the value is true and a dropdown is open. Setting true
            // with no dropdown stores true but leaves the filter off, and ShowDropDown applies the
            // stored value later.
            set { _rat.Enabled = (_captureAcceptButton = value) && _dropDown != null; }
        }

        public bool ActivateOnKeyboard
        {
            get { return _activateOnKeyboard; }
            set
            {
                _activateOnKeyboard = value;

                if (_inputListener != null)
                {
                    // Pushes the change to a listener that is already bound. MakePals copies the
                    // value into a new binding.
                    _inputListener.ActivateOnKeyboard = _activateOnKeyboard;
                }
            }
        }

        public System.Drawing.ContentAlignment DropDownAlignment
        {
            get { return _dropDownAlignment; }
            set
            {
                _dropDownAlignment = value;

                throw new NotImplementedException("DropDownAlignment");
            }            
        }

        public bool InputControlHasFocus { get; set; }

        public IList<Keys> PassOnKeys
        {
            // Created lazily. ShowDropDown passes this same list instance to the listener each
            // time it shows a dropdown.
            get { return _passOnKeys ?? (_passOnKeys = new List<Keys>()); }
        }

        public bool IsShowingDropDown
        {
            // True from creation in ShowDropDown until DropDownClosed or Dispose runs CleanUp.
            get { return _dropDown != null; }
        }

        public void Activate()
        {
            ShowDropDown();
        }

        public void MakePals(Control inputControl, DropDownCreatorDelegate dropDownCreator)
        {
            // With a single control, the input control is also the one the dropdown is placed
            // under.
            MakePals(inputControl, inputControl, dropDownCreator);
        }
        
        public void MakePals(Control inputControl, Control positionControl, DropDownCreatorDelegate dropDownCreator)
        {
            if (inputControl == null)
            {
                throw new ArgumentNullException("inputControl");
            }
            if (dropDownCreator == null)
            {
                throw new ArgumentNullException("dropDownCreator");
            }

            _input = inputControl;
            // A null positionControl is accepted here and rejected only later, when
            // DropDownBase.ShowDropDown throws ArgumentNullException for it.
            _position = positionControl;

            // Reuses an existing listener after releasing its old handle, so calling MakePals
            // again rebinds the same instance to the new input control.
            ResetListener(ref _inputListener);
            _inputListener.Activate += InputListenerActivate;
            _inputListener.AssignHandle(_input.Handle);
            _inputListener.ActivateOnKeyboard = ActivateOnKeyboard;

            // The Enter filter watches the same window the listener is attached to.
            _rat.Handle = _input.Handle;

            _dropDownCreator = dropDownCreator;
        }

        /// <summary>
        /// Either releases the current window's handle and keeps the instance, or creates a new
        /// one. In both cases the caller must assign a handle afterwards.
        /// </summary>
        private void ResetListener<T>(ref T listener) where T : NativeWindow, new()
        {
            if (listener != null)
            {
                listener.ReleaseHandle();
            }
            else
            {
                listener = new T();
            }
        }

        private void InputListenerActivate(object sender, System.EventArgs e)
        {
            Activate();
        }

        private void EnterRatEnterCaptured(object sender, CancelEventArgs e)
        {
            // Enter is cancelled by default. Only when a dropdown is open and PassOnKeys contains
            // Return does the dropdown decide: a true result from KeysFromMaster clears Cancel.
            // DropDownBase's own KeysFromMaster returns false, so Enter stays cancelled for it.
            e.Cancel = true;

            if (_dropDown != null)
            {
                // see if any of the pass on keys is enter - and act accordingly
                foreach (Keys key in PassOnKeys)
                {
                    if (key == Keys.Return)
                    {
                        e.Cancel = !_dropDown.KeysFromMaster(key);
                        return;
                    }
                }
            }
        }

        private void HookDropDown(ref DropDownBase dropDown)
        {
            if (dropDown != null)
            {
                dropDown.DropDownClosed += DropDownDropDownClosed;
                HookGotFocus(dropDown);
            }
        }

        private void HookGotFocus(Control control)
        {
            if (control == null)
            {
                return;
            }

            control.GotFocus += DropDownGotFocus;

            // Only controls present at the time of hooking get the GotFocus handler.
            foreach (Control child in control.Controls)
            {
                // Recursivly find any child that can have focus
                HookGotFocus(child);
            }
        }

        private void UnhookGotFocus(Control control)
        {
            if (control == null)
            {
                return;
            }

            control.GotFocus -= DropDownGotFocus;

            foreach (Control child in control.Controls)
            {
                UnhookGotFocus(child);
            }
        }

        private void CleanUp(ref DropDownBase dropDown)
        {
            if (dropDown != null)
            {
                dropDown.DropDownClosed -= DropDownDropDownClosed;
                UnhookGotFocus(dropDown);

                // The dispose step is skipped when the form has already been disposed. The ref
                // parameter clears the caller's field in every case.
                if (!dropDown.IsDisposed)
                {
                    dropDown.Dispose();
                }
            }
            dropDown = null;
        }

        protected virtual void ShowDropDown()
        {
            // Only one dropdown exists at a time, so Activate calls made while one is showing do
            // nothing.
            if (_dropDown == null)
            {
                // The cast throws InvalidCastException for a form of another type. A null result
                // passes the cast and is rejected by the check below.
                _dropDown = (DropDownBase)_dropDownCreator();

                if (_dropDown == null)
                {
                    throw new InvalidOperationException("The DropDownCreatorDelegate must return an instance of a DropDownBase");
                }

                HookDropDown(ref _dropDown);

                _inputListener.PassOnControl = _dropDown;
                _inputListener.PassOnKeys = PassOnKeys;

                // Applies the CaptureAcceptButton value stored earlier, now that a dropdown
                // exists.
                _rat.Enabled = CaptureAcceptButton;

                if (InputControlHasFocus)
                {
                    _input.Focus();
                }

                // Passing the form's own Size as the desired size makes DropDownBase keep the
                // form's width and height, because both are positive. It does not widen the form
                // to the position control's width.
                _dropDown.ShowDropDown(_input, _position, _dropDown.Size);

                // Requested after showing. DropDownBase's own map is null.
                _inputListener.MessageHandleMap = _dropDown.GetMessageHandleMap();

                if (!InputControlHasFocus)
                {
                    _dropDown.Focus();
                }
            }
        }

        private void DropDownDropDownClosed(object sender, DropDownClosedEventArgs e)
        {
            // Runs inside DropDownBase.CloseDropDown, after the event is raised and before Close,
            // so the form is still undisposed when CleanUp disposes it.
            CleanUp(ref _dropDown);
            _rat.Enabled = false;
            _inputListener.PassOnControl = null;
            _inputListener.PassOnKeys = null;
        }

        private void DropDownGotFocus(object sender, EventArgs e)
        {
            if (_input != null && InputControlHasFocus)
            {
                // Queued with BeginInvoke, so focus returns to the input only after the current
                // GotFocus handling has finished.
                _input.BeginInvoke(new MethodInvoker(MoveFocusToInputControl));
            }
        }

        private void MoveFocusToInputControl()
        {
            if (_input != null)
            {
                _input.Focus();
            }
        }
    }
}
