/*
 * Implements the MSHTML document host UI handler with default answers for every call, so the
 * browser behaves as if no handler were set; a subclass overrides only the calls it wants to
 * change. The class is visible to COM with no class interface, so COM reaches it only through
 * IDocHostUIHandler. HandleDocument attaches it through ICustomDoc.SetUIHandler and
 * StopHandlingDocument detaches it by passing null.
 */
using System;
using System.Runtime.InteropServices;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Browser UI handler that keeps the browser's default behaviour; subclasses override the
    /// calls they take over (context menu, accelerators, window.external). It is installed on an
    /// MSHTML document with HandleDocument and removed with StopHandlingDocument.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class DocHostUIHandler : Interop.IDocHostUIHandler
    {
        /// <summary>
        /// HRESULT values: S_OK reports that the call was handled, S_FALSE that the browser should
        /// do its default.
        /// </summary>
        protected const int S_OK = 0;
        protected const int S_FALSE = 1;

        public DocHostUIHandler()
        {
        }

        /// <summary>
        /// Installs the handler at once on the given document.
        /// </summary>
        public DocHostUIHandler(object browserDocument)
        {
            HandleDocument(browserDocument);
        }

        /// <summary>
        /// Installs this handler on the document (a browser's Document.DomDocument). A document
        /// that is not an MSHTML document is left alone.
        /// </summary>
        public void HandleDocument(object browserDocument)
        {
            // The as-cast means a document that does not implement ICustomDoc is ignored without
            // error.
            Interop.ICustomDoc customDoc = browserDocument as Interop.ICustomDoc;
            if (customDoc != null)
            {
                customDoc.SetUIHandler(this);
            }
        }

        public void StopHandlingDocument(object browserDocument)
        {
            Interop.ICustomDoc customDoc = browserDocument as Interop.ICustomDoc;
            if (customDoc != null)
            {
                // Passing null clears the handler from the document.
                customDoc.SetUIHandler(null);
            }
        }

        public virtual int ShowContextMenu(uint dwID, ref Interop.POINT ppt, object pcmdtReserved, object pdispReserved)
        {
            // S_FALSE tells the browser the host showed no menu, so the browser's own context menu
            // appears.
            return S_FALSE;
        }

        public virtual int GetHostInfo(ref Interop.DOCHOSTUIINFO pInfo)
        {
            // S_OK with pInfo left as received, so no host flags are added.
            return S_OK;
        }

        public virtual int ShowUI(uint dwID, object pActiveObject, object pCommandTarget, object pFrame, object pDoc)
        {
            return S_FALSE;
        }

        public virtual int HideUI()
        {
            return S_OK;
        }

        public virtual int UpdateUI()
        {
            return S_OK;
        }

        public virtual int EnableModeless(bool fEnable)
        {
            return S_OK;
        }

        public virtual int OnDocWindowActivate(bool fActivate)
        {
            return S_OK;
        }

        public virtual int OnFrameWindowActivate(bool fActivate)
        {
            return S_OK;
        }

        public virtual int ResizeBorder(ref Interop.RECT prcBorder, object pUIWindow, bool fFrameWindow)
        {
            return S_OK;
        }

        public virtual int TranslateAccelerator(ref Interop.MSG lpMsg, ref Guid pguidCmdGroup, uint nCmdID)
        {
            // S_FALSE leaves every key to the browser's own handling.
            return S_FALSE;
        }

        public virtual int GetOptionKeyPath(out string pchKey, uint dw)
        {
            pchKey = null;
            return S_FALSE;
        }

        public virtual int GetDropTarget(object pDropTarget, out object ppDropTarget)
        {
            ppDropTarget = null;
            return S_FALSE;
        }

        public virtual int GetExternal(out object ppDispatch)
        {
            // No object is returned, so scripts get no window.external object from this host.
            ppDispatch = null;
            return S_FALSE;
        }

        public virtual int TranslateUrl(uint dwTranslate, string pchURLIn, out string ppchURLOut)
        {
            ppchURLOut = null;
            // S_FALSE with no output leaves the URL unchanged.
            return S_FALSE;
        }

        public virtual int FilterDataObject(object pDO, out object ppDORet)
        {
            ppDORet = null;
            // S_FALSE with no replacement keeps the data object as it is.
            return S_FALSE;
        }
    }
}
