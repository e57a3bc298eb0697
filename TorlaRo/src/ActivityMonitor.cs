/*
 * Detects user activity in the application and reports it to the shell by calling
 * SetLastRegisteredUserActivity. An application-wide message filter catches input, focus and
 * command messages from the WinForms message loop. When WM_ACTIVATE or an idle WM_ENTERIDLE names
 * a window that is not one of the application's forms, that window is subclassed with a listener.
 * The listener reports the window's own input, and the window is recorded as an open dialog. Modal
 * forms instead get a forwarder that feeds their activation and idle messages back into the same
 * attach logic. Subclassed windows remove themselves from the tracking collections when their
 * handle goes away.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation
{
    internal sealed class ActivityMonitor : IDisposable
    {
        private readonly Shell   _shell;
        private ActivityMessageFilter       _filter;
        /// <summary>
        /// Keyed by window handle so each native dialog is subclassed at most once. Dispose sets it
        /// to null, and AttachDialog and OnWindowDestroyed treat that as the monitor being shut
        /// down.
        /// </summary>
        private Dictionary<IntPtr, ActivityListener> _activityListeners = new Dictionary<IntPtr, ActivityListener>();
        /// <summary>
        /// Forwarders attached to modal WinForms forms, one per handle; also null after Dispose.
        /// </summary>
        private Dictionary<IntPtr, MessageForwarder> _forwarders        = new Dictionary<IntPtr, MessageForwarder>();
        /// <summary>
        /// Handles of non-form dialog windows currently subclassed, in attach order; exposed
        /// read-only through GetOpenDialogHandles.
        /// </summary>
        private readonly List<IntPtr>        _commonDialogs     = new List<IntPtr>();

        public ActivityMonitor(Shell shell)
        {
            _shell = shell;
            _filter = new ActivityMessageFilter(this);
            // The filter stays registered for the monitor's lifetime and is removed again in
            // Dispose.
            Application.AddMessageFilter(_filter);
        }

        public void Dispose()
        {
            if (_filter != null)
            {
                Application.RemoveMessageFilter(_filter);
                _filter = null;
            }

            if (_forwarders != null)
            {
                // The field is cleared before the handles are released because ReleaseHandle
                // raises OnHandleChange, which calls OnWindowDestroyed. Seeing a null field there,
                // it leaves the dictionary alone, so the loop never enumerates a collection that
                // is being changed.
                Dictionary<IntPtr, MessageForwarder> forwarders = _forwarders;
                _forwarders = null;
                foreach (MessageForwarder forwarder in forwarders.Values)
                    forwarder.ReleaseHandle();
            }

            if (_activityListeners != null)
            {
                Dictionary<IntPtr, ActivityListener> listeners = _activityListeners;
                _activityListeners = null;
                foreach (ActivityListener listener in listeners.Values)
                    listener.ReleaseHandle();
            }

            // Handles already removed by OnWindowDestroyed during the release loops above are
            // gone; this clears any that remain.
            _commonDialogs.Clear();
        }

        public int GetListenerCount()
        {
            // Returns zero once the monitor has been disposed.
            if (_activityListeners == null)
                return 0;
            return _activityListeners.Count;
        }

        public ReadOnlyCollection<IntPtr> GetOpenDialogHandles()
        {
            // The wrapper is a live read-only view over the list, not a copy, so it reflects later
            // attaches and removals.
            return new ReadOnlyCollection<IntPtr>(_commonDialogs);
        }

        private IntPtr OwnerHandle
        {
            // Zero while the shell has no window handle yet; AttachDialog already rejects an empty
            // handle, so no real window is excluded in that case.
            get { return _shell == null || !_shell.IsHandleCreated ? IntPtr.Zero : _shell.Handle; }
        }

        public void OnMessage(ref Message m)
        {
            switch (m.Msg)
            {
                // Per Win32, lParam of WM_ACTIVATE is the other window in the activation change,
                // so a dialog is seen when the owner deactivates in its favour. The
                // dialog-procedure check is required here because any window can arrive this way.
                case Interop.WM_ACTIVATE:
                    AttachDialog(m.LParam, true);
                    break;

                // A zero wParam (MSGF_DIALOGBOX) means lParam is the handle of a dialog box that
                // is idling, so the window is known to be a dialog and no check is needed.
                case Interop.WM_ENTERIDLE:
                    if (m.WParam == IntPtr.Zero)
                        AttachDialog(m.LParam, false);
                    break;
            }
        }

        private void AttachDialog(IntPtr hWnd, bool check)
        {
            // Skips empty handles, the shell's own window, a disposed monitor and windows that
            // already have a listener.
            if (hWnd == IntPtr.Zero || hWnd == OwnerHandle)
                return;

            if (_activityListeners == null)
                return;
            if (_activityListeners.ContainsKey(hWnd))
                return;

            Form form = FindForm(hWnd);
            if (form == null)
            {
                // A non-zero dialog procedure shows the window was created as a dialog; the value
                // is only read and tested when check is true.
                IntPtr dlgProc = check ? NativeMethods.GetWindowLongPtr(hWnd, Interop.DWLP_DLGPROC) : IntPtr.Zero; 
                if (check && dlgProc == IntPtr.Zero)
                    return;

                // Listen for the messages of all the windows that are related 
                // to user activity like: key down, mouse move, etc.
                ActivityListener listener = new ActivityListener(this, hWnd);
                _activityListeners[hWnd] = listener;

                // Save the handle of the dialog so that we can close it 
                // when the session is forced to logout.
                if (!_commonDialogs.Contains(hWnd))
                    _commonDialogs.Add(hWnd);
            }
            else if (form.Modal)
            {
                // Only modal forms get a forwarder, so activation and idle messages they receive
                // about other windows reach OnMessage and dialogs opened from them are attached
                // too. Non-modal forms are left alone.
                if (_forwarders != null && !_forwarders.ContainsKey(hWnd))
                {
                    MessageForwarder forwarder = new MessageForwarder(this, hWnd);
                    _forwarders[hWnd] = forwarder;
                }
            }
        }

        private static Form FindForm(IntPtr hWnd)
        {
            // Matches the handle against the application's open WinForms forms; null means the
            // window is not such a form.
            foreach (Form form in Application.OpenForms)
                if (!form.IsDisposed && form.IsHandleCreated && form.Handle == hWnd)
                    return form;
            return null;
        }

        [Conditional("DEBUG")]
        private static void DebugPrint(object value)
        {
        }

        private void OnUserActivity()
        {
            // Every qualifying message from the filter or a listener calls this, so the shell is
            // updated on each input message, not once per burst.
            if (_shell != null)
                _shell.SetLastRegisteredUserActivity();
        }

        private void OnWindowDestroyed(IntPtr oldHandle)
        {
            // Removes the handle from every collection, so a later window that reuses the same
            // handle value can be attached again.
            if (_activityListeners != null)
                _activityListeners.Remove(oldHandle);
            if (_forwarders != null)
                _forwarders.Remove(oldHandle);
            _commonDialogs.Remove(oldHandle);
        }

        private void OnForwardedMessage(ref Message m)
        {
            // Forwarded messages take the same path as those handed to OnMessage directly.
            OnMessage(ref m);
        }

        /// <summary>
        /// Shared by the filter and the listeners. WM_MOUSEMOVE is not in this list, so only
        /// subclassed dialogs count pointer movement.
        /// </summary>
        private static bool IsUserActivity(int message)
        {
            bool isUserActivity = false;
            switch (message)
            {
                case Interop.WM_ACTIVATE:
                case Interop.WM_SETFOCUS:
                case Interop.WM_CONTEXTMENU:

                case Interop.WM_KEYDOWN:
                case Interop.WM_KEYUP:
                case Interop.WM_SYSKEYDOWN:
                case Interop.WM_SYSKEYUP:

                case Interop.WM_COMMAND:
                case Interop.WM_SYSCOMMAND:

                case Interop.WM_LBUTTONDOWN:
                case Interop.WM_LBUTTONUP:
                case Interop.WM_LBUTTONDBLCLK:
                case Interop.WM_RBUTTONDOWN:
                case Interop.WM_RBUTTONUP:
                case Interop.WM_RBUTTONDBLCLK:
                case Interop.WM_MBUTTONDOWN:
                case Interop.WM_MBUTTONUP:
                case Interop.WM_MBUTTONDBLCLK:
                case Interop.WM_MOUSEWHEEL:
                case Interop.WM_XBUTTONDOWN:
                case Interop.WM_XBUTTONUP:
                case Interop.WM_XBUTTONDBLCLK:

                case Interop.WM_NCLBUTTONDOWN:
                case Interop.WM_NCLBUTTONUP:
                case Interop.WM_NCLBUTTONDBLCLK:
                case Interop.WM_NCRBUTTONDOWN:
                case Interop.WM_NCRBUTTONUP:
                case Interop.WM_NCRBUTTONDBLCLK:
                case Interop.WM_NCMBUTTONDOWN:
                case Interop.WM_NCMBUTTONUP:
                case Interop.WM_NCMBUTTONDBLCLK:
                    isUserActivity = true;
                    break;
            }
            return isUserActivity;
        }

        internal class WindowHelperBase : NativeWindow
        {
            /// <summary>
            /// Cleared after the window is destroyed so the helper no longer keeps the monitor
            /// reachable.
            /// </summary>
            private ActivityMonitor _monitor;
            /// <summary>
            /// Remembers the handle while it is valid, because once OnHandleChange sees a zero
            /// Handle the old value can no longer be read from NativeWindow.
            /// </summary>
            private IntPtr _handle;

            protected WindowHelperBase(ActivityMonitor monitor, IntPtr hWnd)
            {
                // Must be set before AssignHandle, which raises OnHandleChange; with a null
                // monitor the new handle would not be recorded in _handle.
                _monitor = monitor;
                AssignHandle(hWnd);
            }

            protected ActivityMonitor Monitor
            {
                get { return _monitor; }
            }

            protected override void OnHandleChange()
            {
                // HandleChange would be called when the handle of the window being destroyed only.
                if (_monitor != null)
                {
                    // A zero handle means the window was destroyed or released. The monitor is
                    // told the handle it was registered under, then the references are dropped so
                    // later changes do nothing.
                    if (Handle == IntPtr.Zero)
                    {
                        // Notify that the this window has been destroyed.
                        // _handle is the old handle.
                        _monitor.OnWindowDestroyed(_handle);

                        // Cut off all the references to avoid memory leakage
                        _handle = IntPtr.Zero;
                        _monitor = null;
                    }
                    else
                        _handle = Handle;
                }

                base.OnHandleChange();
            }
        }

        internal class ActivityListener : WindowHelperBase
        {
            public ActivityListener(ActivityMonitor monitor, IntPtr hWnd)
                : base(monitor, hWnd)
            {
            }

            protected override void WndProc(ref Message m)
            {
                // After destruction Monitor is null and messages pass straight through.
                if (Monitor != null && Handle != IntPtr.Zero)
                {
                    bool isUserActivity = false;

                    if (IsUserActivity(m.Msg))
                        isUserActivity = true;
                    else
                    {
                        switch (m.Msg)
                        {
                            case Interop.WM_MOUSEMOVE:
                                isUserActivity = true;
                                break;
                        }
                    }

                    if (isUserActivity)
                        Monitor.OnUserActivity();
                }

                // Always passes the message on, so the dialog behaves as it would without the
                // listener.
                base.WndProc(ref m);
            }
        }

        // For some reason, any events which occur from Common Dialog Boxes 
        // do not propagate (somehow we do not receive WM_ACTIVATE messages).
        // Forward the message to the monitor.
        internal class MessageForwarder : WindowHelperBase
        {
            public MessageForwarder(ActivityMonitor monitor, IntPtr hWnd) : base(monitor, hWnd) { }

            protected override void WndProc(ref Message m)
            {
                // Only activation and idle messages are relayed; the message is not altered and is
                // still handled normally below.
                if (Monitor != null && Handle != IntPtr.Zero)
                {
                    switch (m.Msg)
                    {
                        case Interop.WM_ACTIVATE:
                        case Interop.WM_ENTERIDLE:
                            Monitor.OnForwardedMessage(ref m);
                            break;
                    }
                }

                base.WndProc(ref m);
            }
        }

        internal class ActivityMessageFilter : IMessageFilter
        {
            private readonly ActivityMonitor _monitor;

            public ActivityMessageFilter(ActivityMonitor monitor)
            {
                _monitor = monitor;
            }

            public bool PreFilterMessage(ref Message msg)
            {
                // Runs for each message dispatched through the application's message loop;
                // messages sent straight to a window procedure bypass it, which is what the
                // listeners cover.
                if (IsUserActivity(msg.Msg))
                    _monitor.OnUserActivity();

                // Returning false never consumes the message, so the filter only observes.
                return false;
            }
        }

    }
}
