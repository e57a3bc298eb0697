/*
 * WinForms WebBrowser that routes MSHTML host callbacks through an ExtDocHostUIHandler bound to
 * the document present right after navigation. The handler turns context-menu requests into
 * RequestContextMenu events, which the control re-raises with itself as sender. It turns F5
 * key-downs into Refresh events, exposed as UserRefresh, that subscribers can cancel. Selection
 * helpers reach the document through minimal late-bound IHTMLDocument2, IHTMLSelectionObject and
 * IHTMLTxtRange declarations to test, read and copy the selected text.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public class WebBrowserWithContextMenu : System.Windows.Forms.WebBrowser
    {
        /// <summary>
        /// Page loaded when no URL is given.
        /// </summary>
        public static readonly string AboutBlank = "about:blank";

        private readonly ExtDocHostUIHandler _hostUIHandler;

        public event EventHandler<RefreshEventArgs> UserRefresh
        {
            // Subscriptions go straight to the handler's Refresh event, so the sender that
            // handlers receive is the ExtDocHostUIHandler, not this control.
            add { _hostUIHandler.Refresh += value; }
            remove { _hostUIHandler.Refresh -= value; }
        }

        public WebBrowserWithContextMenu(string storyUrl)
            : base()
        {
            if (storyUrl == null)
                storyUrl = AboutBlank;
            Navigate(storyUrl);
            // The handler is bound to the DOM document present right after Navigate; a browser
            // without an MSHTML document (none yet, as under Mono) keeps its own handling.
            _hostUIHandler = new ExtDocHostUIHandler(Document?.DomDocument);
            _hostUIHandler.RequestContextMenu += UIHandler_RequestContextMenu;
            // The context-menu subscription is dropped when the control is disposed.
            Disposed += WebBrowserWithContextMenu_Disposed;
        }

        public WebBrowserWithContextMenu() : this(null)
        {
        }

        void WebBrowserWithContextMenu_Disposed(object sender, EventArgs e)
        {
            if (_hostUIHandler != null)
                _hostUIHandler.RequestContextMenu -= UIHandler_RequestContextMenu;
        }

        void UIHandler_RequestContextMenu(object sender, ContextMenuEventArgs args)
        {
            // Re-raised with this control as sender so that callers never deal with the handler.
            OnRequestContextMenu(args);
        }

        public event EventHandler<ContextMenuEventArgs> RequestContextMenu;
        protected virtual void OnRequestContextMenu(ContextMenuEventArgs args)
        {
            RequestContextMenu.SafeInvoke(this, args);
        }

        #region HTML Selection

        public bool HasSelection
        {
            get
            {
                string type = ((IHTMLDocument2)Document.DomDocument).selection.type;
                // MSHTML reports "None" when nothing is selected, and any other type counts as a
                // selection. A loaded DOM document is needed here.
                return type != "None";
            }
        }

        /// <summary>
        /// Only the members used here are declared, and their DispId attributes bind them by
        /// IDispatch to the MSHTML members.
        /// </summary>
        [ComImport, TypeLibType(TypeLibTypeFlags.FHidden), Guid("332C4425-26CB-11D0-B483-00C04FD90119"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface IHTMLDocument2
        {
            [DispId(1017)]
            IHTMLSelectionObject selection
            {
                [return: MarshalAs(UnmanagedType.IDispatch)]
                get;
            }
        }

        [ComImport, TypeLibType(TypeLibTypeFlags.FHidden), Guid("3050F25A-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface IHTMLSelectionObject
        {
            [DispId(1004)]
            string type { get; }

            [return: MarshalAs(UnmanagedType.IDispatch)]
            [DispId(1001)]
            object createRange();
        }

        [ComImport, TypeLibType(TypeLibTypeFlags.FHidden), Guid("3050F220-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface IHTMLTxtRange
        {
            [DispId(1004)]
            string text { get; set; }
        }

        public string Selection
        {
            get
            {
                if (HasSelection)
                {
                    // createRange returns an IDispatch, which is cast to IHTMLTxtRange to read its
                    // text.
                    IHTMLTxtRange range = (IHTMLTxtRange)((IHTMLDocument2)Document.DomDocument).selection.createRange();
                    return range.text;
                }
                // Returns an empty string, not null, when nothing is selected.
                return string.Empty;
            }
        }

        public void CopySelectionToClipboard()
        {
            if (Selection != null)
            {
                // Passing true keeps the data on the clipboard after the application exits.
                System.Windows.Forms.Clipboard.SetDataObject(Selection, true);
            }
            else
            {
                ClientStation.Log.Error("WebBrowserWithContextMenu.CopySelectionToClipboard() - attempt to copy null to clipboard.");
            }
        }

        public void SelectAll()
        {
            // Runs MSHTML's SelectAll command on the document with showUI set to true.
            Document.ExecCommand("SelectAll", true, null);
        }
        #endregion

        internal class ExtDocHostUIHandler : DocHostUIHandler
        {
            private const int S_OK = 0;
            private const uint WM_KEYDOWN = 0x0100;

            public ExtDocHostUIHandler(object browserDocument)
                : base(browserDocument)
            {
            }
            #region Context Menu
            public event EventHandler<ContextMenuEventArgs> RequestContextMenu;
            public override int ShowContextMenu(uint dwID, ref Interop.POINT ppt, object pcmdtReserved, object pdispReserved)
            {
                // Returning S_OK tells MSHTML that the host handled the menu, so the built-in
                // context menu is not shown and only RequestContextMenu subscribers react.
                RequestContextMenu.SafeInvoke(this, new ContextMenuEventArgs(new Point((int)ppt.x, (int)ppt.y)));
                return S_OK;
            }

            public override int TranslateAccelerator(ref Interop.MSG lpMsg, ref Guid pguidCmdGroup, uint nCmdID)
            {
                if (lpMsg.message == WM_KEYDOWN)
                {
                    // The low byte of wParam is the virtual-key code; F5 is 0x74, and 0x74 & 0xFF
                    // matches Keys.F5.
                    int key = (int)lpMsg.wParam.ToInt64() & 0xFF;
                    if (key == (int)System.Windows.Forms.Keys.F5)
                    {
                        // The delegate is copied first so that an unsubscription between the null
                        // check and the call cannot leave it null.
                        EventHandler<RefreshEventArgs> refresh = this.Refresh;
                        if (refresh != null)
                        {
                            RefreshEventArgs refreshArgs = new RefreshEventArgs();
                            refresh(this, refreshArgs);
                            // A cancelled refresh returns S_OK, telling MSHTML the key was handled
                            // so the page is not reloaded; otherwise the base handler decides.
                            if (refreshArgs.Cancel)
                            {
                                return S_OK;
                            }
                        }
                    }
                }
                return base.TranslateAccelerator(ref lpMsg, ref pguidCmdGroup, nCmdID);
            }

            #endregion Context Menu

            #region Refresh

            public event EventHandler<RefreshEventArgs> Refresh;

            #endregion Refresh
        }

        public class ContextMenuEventArgs : EventArgs
        {
            private readonly Point _location;

            public ContextMenuEventArgs(Point p)
            {
                _location = p;
            }

            public Point Location
            {
                get { return _location; }
            }
        }

        public class RefreshEventArgs : EventArgs
        {
            /// <summary>
            /// Set by a UserRefresh subscriber to stop the browser's own F5 handling.
            /// </summary>
            public bool Cancel { get; set; }
        }
    }
}
