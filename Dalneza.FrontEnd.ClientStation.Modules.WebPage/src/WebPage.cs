/*
 * Hosts a web page inside a client station module and connects it to the shell in both directions.
 * Shell events such as suspend, resume, refresh, locale change and account selection end up in
 * Home, SetUrl or page script calls, and Home rebuilds the module URL from its item settings and
 * parameters. Page script reaches back through the IWebExternal members to persist name/value
 * state, launch modules, resize the host, close it and open instrument context menus. The
 * document's UI handler is swapped each time DocumentCompleted binds a new document. An optional
 * native toolbar lets the user pick or drop one instrument, which updates Parameters and reloads
 * the page.
 */
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Dialogs;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.ClientStation.Keybindings;
using Dalneza.FrontEnd.ClientStation.Modules.ContextMenuProcessing;
using Dalneza.FrontEnd.ClientStation.Properties;
using Dalneza.FrontEnd.ClientStation.SettingsStore;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
  /// <summary>
  /// Summary description for WebPage.
  /// </summary>
  public partial class WebPage: ModulePlugIn, 
    Interop.IDocHostUIHandler, 
    IWebExternal
  {
    #region Private Fields

    /// <summary>
    /// Parallel lists of page-persisted values: the entry at index i of this list is the name and
    /// the entry at index i of _webPersistData is its value, so every add or remove must touch both
    /// lists at the same index.
    /// </summary>
    private readonly List<string> _webPersistName = new List<string>();
    private readonly List<string> _webPersistData = new List<string>();
    private const string AboutBlank = "about:blank";
    /// <summary>
    /// URL of the last completed non-blank document; the default resume path navigates back to it
    /// with the urlPersist parameter added.
    /// </summary>
    private string _lastNavigatedToUrl = "";
    /// <summary>
    /// Value of the "urlPersist" entry, read from persisted state and added to the URL that Home
    /// builds for integrated modules.
    /// </summary>
    private string _urlPersist = "";
    private bool _navigateErrorOccured;
    private bool _shellKilledMe;
    /// <summary>
    /// Navigations that arrive while the module is suspended, replayed by ModuleResume; it is
    /// paired index by index with _suspendFrame, which holds the target frame name ("" for none).
    /// </summary>
    private List<string> _suspendUrl = new List<string>();
    private List<string> _suspendFrame = new List<string>();
    /// <summary>
    /// True when ModuleSuspend ran while the browser was busy; DocumentCompleted then turns it into
    /// _suspendPending so the suspend is carried out once loading finishes.
    /// </summary>
    private bool _suspendWasPostponed;
    private bool _suspendPending;
    private bool _refreshPending;
    /// <summary>
    /// Reset before a RefreshContent script call and set by RefreshHandled; if the script does not
    /// set it, a normal browser refresh is done instead.
    /// </summary>
    private bool _refreshAcknowledged;
    /// <summary>
    /// Set once the page's onunload script has run on workspace close; SetPersistData ignores calls
    /// after that so the saved state is not changed.
    /// </summary>
    private bool _moduleUnLoadHandlerCalled;
    /// <summary>
    /// Set by AcknowledgeSuspendResume when page script handles SuspendStreaming or ResumeStreaming
    /// itself; otherwise the about:blank suspend path is used.
    /// </summary>
    private bool _suspendResumeAcknowledged;
    private bool _normalSuspendResumeMechanismUsed;
    private HtmlDocument _document;
    private Interop.ICustomDoc _customDoc;
    private WebExternal _externalObject;

    private TradeMakerAlerter _tradeMakerAlerter;
    private bool _isHelpModule;
    /// <summary>
    /// IsHelpModule computes its value from the module name once and caches it with this flag.
    /// </summary>
    private bool _isHelpModuleDetermined;

    /// <summary>
    /// Instruments offered by the module context menu, filled either by the native toolbar
    /// selection or by page script through ShowInstrumentContextMenu.
    /// </summary>
    private List<InstrumentData> _selectedInstruments = new List<InstrumentData>();
    private readonly ModulePlacementFunctionBuilder _modulePlacementFunctionBuilder = new ModulePlacementFunctionBuilder();

    private readonly IModuleLinkingNotificationHelper<Account> _accountNotifier;
    #endregion

    #region Construction
    /// <summary>
    /// Navigating to about:blank makes DocumentCompleted fire for an empty document, which binds
    /// Document and installs this object as its UI handler before any real page loads.
    /// </summary>
    public WebPage()
    {
      InitializeComponent();
      webBrowser.Navigate(AboutBlank);

      // Module linking
      _accountNotifier = new ModuleLinkingNotificationHelper<Account>(SelectAccount);
    }
    #endregion

    #region Dispose
    /// <summary>
    /// Releases owned objects in dependency order and tells the shell the module is gone; all of it
    /// runs only for managed disposal.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if(disposing)
      {
        if(_tradeMakerAlerter != null)
        {
          _tradeMakerAlerter.Dispose();
          _tradeMakerAlerter = null;
        }
        // Destroy the web browser
        if(webBrowser != null)
        {
          // Unhooked first so that destroying the browser handle during Dispose does not reach
          // webBrowser_HandleDestroyed and ask the shell to kill the module again.
          webBrowser.HandleDestroyed -= webBrowser_HandleDestroyed;
          try
          {
            if(webBrowser.IsBusy)
            {
              webBrowser.Stop();
            }
            webBrowser.Dispose();
            webBrowser = null;
          }
          catch(Exception ex)
          {
            // Critical exceptions are rethrown; any other failure to stop or dispose the browser
            // is only logged so the rest of the teardown still runs.
            if (Util.IsCriticalException(ex))
            {
                throw;
            }
            
            ClientStation.Log.Warn("WebPage.Dispose() - WebBrowser failed to stop", ex);
                // The exception we fail to stop the web browser.
                // Not sure why, but we may be failing from reentrancy. 
                // We are disposing regardless.
          }
        }
        // Destroy (de-link) COM custom external object
        if(_externalObject != null)
        {
          _externalObject.Dispose();
          _externalObject = null;
        }
        // Setting Document to null goes through the property setter, which removes this object as
        // the UI handler of the current document.
        if(Document != null)
        {
          Document = null;
        }

        if(components != null)
        {
          components.Dispose();
        }
        // Raised last, after the browser and the external object are released, with the module
        // name as data.
        ClientStation.Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.ModuleOnDestroy, ModuleItem.ModuleName));
      }
      base.Dispose(disposing);
    }

    #endregion

    #region Public properties
    public WebBrowserEx InternalBrowser { get { return webBrowser; } }

    /// <summary>
    /// True when the module name matches one of the five help module names, compared
    /// case-insensitively; the check runs once, when ModuleItem is first available.
    /// </summary>
    public bool IsHelpModule
    {
      get
      {
        if( _isHelpModuleDetermined==false && ModuleItem!=null )
        {
          if( string.Compare(ModuleItem.ModuleName, ModuleNames.HelpContents, true, CultureInfo.InvariantCulture)==0
           || string.Compare(ModuleItem.ModuleName, ModuleNames.HelpContentList, true, CultureInfo.InvariantCulture)==0
           || string.Compare(ModuleItem.ModuleName, ModuleNames.HelpIndex, true, CultureInfo.InvariantCulture)==0
           || string.Compare(ModuleItem.ModuleName, ModuleNames.HelpSearch, true, CultureInfo.InvariantCulture)==0
           || string.Compare(ModuleItem.ModuleName, ModuleNames.HelpGlossary, true, CultureInfo.InvariantCulture)==0 )
          {
            _isHelpModule = true;
          }
          _isHelpModuleDetermined = true;
        }
        return _isHelpModule;
      }

      // A value set here is kept by the getter unless a later first check finds a help module
      // name, which forces it to true.
      set { _isHelpModule = value; }
    }
    #endregion

    #region Document-related methods
    /// <summary>
    /// Every change first detaches the UI handler from the old document and then attaches it to the
    /// new one, so at most one document ever has this object as its handler.
    /// </summary>
    private HtmlDocument Document
    {
      get { return _document; }
      set
      {
        SetCustomDoc(null);
        _document = value;
        SetCustomDoc(_document != null?_document.DomDocument as Interop.ICustomDoc:null);
      }
    }

    // custom document is needed for handling UI events (context menus, accelerators)
    private void SetCustomDoc(Interop.ICustomDoc value)
    {
      // The old handler is cleared before _customDoc is replaced so the old document keeps no
      // reference to this module.
      if(_customDoc != null)
      {
        _customDoc.SetUIHandler(null);
      }
      _customDoc = value;
      if(_customDoc != null)
      {
        _customDoc.SetUIHandler(this);
      }
    }
    #endregion
    #region module-specific methods
    #region Module load/persist handlers
    /// <summary>
    /// The native instrument toolbar is shown only for integrated modules whose parameters accept
    /// the Instrument2 parameter.
    /// </summary>
    private bool IsNativeToolbarUsed
    {
      get
      {
        return ModuleItem.CheckOA(ObjectAttributes.IntegratedModule) 
          && Parameters.IsCompatibleParameter(CompatibleParameters.Instrument2);
      }
    }

    /// <summary>
    /// First-time setup: the parameter filters must be set before the toolbar reads the instrument
    /// from Parameters and before Home builds the URL from them.
    /// </summary>
    protected override void ModuleInitialize()
    {
      Parameters.CompatibleParametersFilter = ModuleItem.CompatibleParameters;
      Parameters.CompatibleInstrumentsFilter = ModuleItem.CompatibleInstruments;
      
      InitializeNativeToolbar();
      
      Home();
    }

    /// <summary>
    /// Reuse only resets parameters and filters and reloads from Home; the native toolbar is not
    /// initialized again. Returning true means the module accepted the reuse.
    /// </summary>
    protected override bool DoModuleInitializeForReuse(ModuleParameters parameters)
    {
      Parameters = parameters;  // has to be set here instead of in ModuleTemplate.ModuleInitializeForReuse
                                // otherwise ModuleTemplate.ModuleBusyMessageOff will fail due to InvalidOperationException
      Parameters.CompatibleParametersFilter = ModuleItem.CompatibleParameters;
      Parameters.CompatibleInstrumentsFilter = ModuleItem.CompatibleInstruments;
      
      Home();
      return true;
    }

    /// <summary>
    /// Reads count entries stored under numbered keys; for a count of 2 it reads WebPersistName_0,
    /// WebPersistData_0, WebPersistName_1 and WebPersistData_1, replacing any earlier values.
    /// </summary>
    public override void ModuleInitializeState(IPersistedDataGetter data)
    {
      int count = data.GetValue("NumberOfValues", 0);
      _webPersistName.Clear();
      _webPersistData.Clear();
      for(int i = 0; i < count; i++)
      {
        _webPersistName.Add(data.GetValue("WebPersistName_" + i.ToString(CultureInfo.InvariantCulture)));
        _webPersistData.Add(data.GetValue("WebPersistData_" + i.ToString(CultureInfo.InvariantCulture)));
      }
      // The urlPersist value comes from the restored entries, so it must run after the lists are
      // filled.
      _urlPersist = GetPersistData("urlPersist");
    }

    /// <summary>
    /// Writes the persisted lists in the same numbered-key layout that ModuleInitializeState reads
    /// back.
    /// </summary>
    public override void ModulePersistState(IPersistedDataSetter data, bool workspaceClosing)
    {
      if(workspaceClosing)
      {
        if(Document != null)
        {
          try
          {
            // On workspace close the page's onunload script runs first so it can push final values
            // through SetPersistData before they are written below.
            Document.InvokeScript("onunload", null);
            _moduleUnLoadHandlerCalled = true;
          }
          catch(Exception ex)
          {
            ClientStation.Log.Error("WebPage.ModuleSuspend: Error calling JavaScript", ex);
            if (Util.IsCriticalException(ex))
            {
                throw;
            }
            // If the unload script throws a non-critical exception, nothing is written for this
            // module.
            return;
          }
        }
      }
      data.SetValue("NumberOfValues", _webPersistName.Count);
      for(int i = 0; i < _webPersistName.Count; i++)
      {
        data.SetValue("WebPersistName_" + i.ToString(CultureInfo.InvariantCulture), _webPersistName[i]);
        data.SetValue("WebPersistData_" + i.ToString(CultureInfo.InvariantCulture), _webPersistData[i]);
      }
    }
    #endregion

    #region Print methods
    /// <summary>
    /// A page title holding "{0}" is filled with the module display name only for the print, e.g.
    /// "Report {0}" becomes "Report Positions", and the original title is put back after the dialog
    /// call returns.
    /// </summary>
    public override void ModulePrint()
    {
      if(Document != null)
      {
        string title = null;
        if(Document.Title.IndexOf("{0}") >= 0)
        {
          title = Document.Title;
          Document.Title = string.Format(title, ModuleItem.DisplayName);
        }

        webBrowser.ShowPrintDialog();

        if(title != null)
        {
          Document.Title = title;
        }
      }
    }

    /// <summary>
    /// Same title substitution as ModulePrint, around the print preview dialog.
    /// </summary>
    public override void ModulePrintPreview()
    {
      if(Document != null)
      {
        string title = null;
        if(Document.Title.IndexOf("{0}") >= 0)
        {
          title = Document.Title;
          Document.Title = string.Format(title, ModuleItem.DisplayName);
        }

        webBrowser.ShowPrintPreviewDialog();

        if(title != null)
        {
          Document.Title = title;
        }
      }
    }
    #endregion

    #region Suspension methods
    /// <summary>
    /// Three paths: postpone while the browser is busy, let page script suspend itself for
    /// NotifyOnHide modules, or fall back to blanking the page. Queued navigations and refreshes
    /// are dropped in every path that is not postponed.
    /// </summary>
    protected override void ModuleSuspend()
    {
      _suspendWasPostponed = false;
      // While loading, the suspend is only recorded; DocumentCompleted sets _suspendPending and
      // calls this method again once the page is complete.
      if(webBrowser.IsBusy)
      {
        _suspendWasPostponed = true;
        return;
      }
      else if(ModuleItem.CheckOA(ObjectAttributes.NotifyOnHide))
      {
        _suspendResumeAcknowledged = false;
        _normalSuspendResumeMechanismUsed = false;

        if(Document != null)
        {
          try
          {
            // Page script may call AcknowledgeSuspendResume during this call, which sets
            // _suspendResumeAcknowledged and skips the about:blank fallback.
            Document.InvokeScript("SuspendStreaming", null);
          }
          catch(Exception ex)
          {
            ClientStation.Log.Error("WebPage.ModuleSuspend: Error calling JavaScript", ex);
            if (Util.IsCriticalException(ex))
            {
                throw;
            }
          }
        }

        if( _suspendResumeAcknowledged == false )
        {
          // Default suspend/resume mechanism needs to be used
          _normalSuspendResumeMechanismUsed = true;
          if(webBrowser != null)
          {
            webBrowser.Navigate(AboutBlank);
                // Due to a precaution against the WebBrowser control having a poor
                // behavior of instantiating ActiveX controls when we're hidden,
                // we are going to navigate to the about:blank.
                // We are also going to save the state of the web page outside the
                // WebBrowser control and restore it when we're resumed.       
          }
        }
      }
      // The suspend starts with an empty queue; webBrowser_Navigating fills it while the module
      // stays suspended.
      _suspendUrl.Clear();
      _suspendFrame.Clear();
      _refreshPending = false;
    }

    /// <summary>
    /// Undoes whichever suspend path ModuleSuspend took: script resume, reload of the last URL, or
    /// replay of the refresh or the navigations queued while suspended.
    /// </summary>
    protected override void ModuleResume()
    {
      if(_suspendWasPostponed)
      {
        // We don't have to do anything. We were suspended before the web browser finished
        // intializing, which means we're still in the initial state.
        return;
      }
      
      if(ModuleItem.CheckOA(ObjectAttributes.NotifyOnHide))
      {
        // The flag set during ModuleSuspend decides the path: false means page script acknowledged
        // the suspend, so it is asked to resume too.
        if(_normalSuspendResumeMechanismUsed == false)
        {
          // WebPage implements suspend/resume scripting notifications (only module on web
          // that should use this mechanism)
          _suspendResumeAcknowledged = false;
          if(Document != null)
          {
            try
            {
              Document.InvokeScript("ResumeStreaming", null);
            }
            catch(Exception ex)
            {
              ClientStation.Log.Error("WebPage.ModuleResume: Error calling JavaScript", ex);
              if (Util.IsCriticalException(ex))
              {
                  throw;
              }
            }
          }
          // If the script did not acknowledge the resume, the page is reloaded from Home.
          if(_suspendResumeAcknowledged == false)
          {
            // Should never happen. Workitem: 108495
            Home();
          }
        }
        else
        {
          // default mechanizm
          _urlPersist = GetPersistData("urlPersist");
          if(_lastNavigatedToUrl.Length > 0)
          {
            Util.AddUrlParameter(ref _lastNavigatedToUrl, "urlPersist",_urlPersist);
            SetUrl(_lastNavigatedToUrl,"");
          }
          else
          {
            Home();
          }
        }
      }
      else
      {
        // A pending refresh takes priority over queued navigations, and only one of the two is
        // replayed.
        if(_refreshPending)
        {
          _refreshPending = false;
          webBrowser.Refresh(WebBrowserRefreshOption.Normal);
        }
        else if(_suspendUrl.Count > 0)
        {
          foreach(string url in _suspendUrl)
          {
            // Each queued URL is navigated into the frame stored at the same index of
            // _suspendFrame.
            SetUrl(url, _suspendFrame[_suspendUrl.IndexOf(url)]);
          }
        }
      }
    }
    #endregion

    /// <summary>
    /// Two module requests are the same module when the items are similar and their URL path or
    /// query strings match ordinal case-insensitively, e.g. "a/b?x=1" and "A/B?X=1".
    /// </summary>
    public override bool IsThisYou(ModuleItem otherModuleItem, ModuleParameters parameters)
    {
      if(!IsSimilarTo(otherModuleItem))
      {
        return false;
      }
      
      string path1 = ModuleParameterHelper.GetUrlPathOrQuery(Parameters);
      string path2 = ModuleParameterHelper.GetUrlPathOrQuery(parameters);

      return (String.Compare(path1, path2, StringComparison.OrdinalIgnoreCase)==0);      
    }

    /// <summary>
    /// Integrated web modules are reloaded from Home on a locale change so the URL is built again;
    /// other pages are left as they are.
    /// </summary>
    protected override void ModuleOnLocaleChanged(object sender, LocaleChangedEventArgs e)
    {
      if(IsIntegratedWebModule())
      {
        Home();
      }
    }
    #region Client Station notify event handler
    /// <summary>
    /// Maps shell events to navigation, refresh or account selection. COM exceptions from the
    /// browser are logged at debug level, other non-critical ones as warnings, so a failed
    /// navigation never escapes the notification.
    /// </summary>
    protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
    {
      try
      {
        switch(e.EventType)
        {
          case ClientStationEvent.ClientContextSwitched:
            // Modules launched as shell modules keep their page when the client context switches.
            if(!ModuleItem.LaunchAsShellModule())
            {
              Home();
            }
            break;
          case ClientStationEvent.RefreshData:
            Refresh2(true);
            break;
          case ClientStationEvent.NotifyRefresh:
            // Only modules that accept account, client account or instrument parameters, or the
            // account overview module, react to this refresh notice.
            if((ModuleItem.CompatibleParameters & (CompatibleParameters.Account | CompatibleParameters.ClientAccount | CompatibleParameters.Instrument)) != 0  ||
               string.Compare(ModuleItem.ModuleName,ModuleNames.AccountOverview, true, CultureInfo.InvariantCulture) == 0)
            {
              _refreshAcknowledged = false;
              if(ModuleItem.CheckOA(ObjectAttributes.NotifyOnHide) && Document != null)
              {
                try
                {
                    var messages = e.Data as List<NotificationMessage>;
                    // With exactly one message, its account id and order id are passed to
                    // RefreshContent; with none or several, the script is called without
                    // arguments.
                    if (messages != null && messages.Count == 1)
                        Document.InvokeScript("RefreshContent",
                            new object[] { messages[0].AccountId, messages[0].OrderId });
                    else
                        Document.InvokeScript("RefreshContent", null);
                }
                catch(Exception ex)
                {
                  ClientStation.Log.Error("WebPage.ModuleOnNotify: Error calling JavaScript", ex);
                  if (Util.IsCriticalException(ex))
                  {
                      throw;
                  }
                }
              }
              // A script that handled the refresh calls RefreshHandled during the call above;
              // otherwise the page is refreshed without forcing, which is skipped while the
              // browser is busy.
              if( _refreshAcknowledged == false )
              {
                // default refresh mechanizm
                Refresh2(false);
              }
            }
            break;
          case ClientStationEvent.HomeModuleRequest:
          case ClientStationEvent.HomeModuleRequest2:
            Home();
            break;
          case ClientStationEvent.BackRequest:
            webBrowser.GoBack();
            break;
          case ClientStationEvent.ForwardRequest:
            webBrowser.GoForward();
            break;
          // Rebuilds the URL only for integrated modules that are neither external ASP pages nor
          // shell modules.
          case ClientStationEvent.RefreshWebModuleContent:
            if(IsIntegratedWebModule() &&
               !ModuleItem.IsExternalAspPage() &&
               !ModuleItem.LaunchAsShellModule())
            {
              Home(); // Forses the use of the session credentials.
            }
            break;
          case ClientStationEvent.NotifyAccountSelected:
            // The account goes through the linking helper, which ends in SelectAccount.
            if(_accountNotifier != null)
            {
              _accountNotifier.HandleNotification(e.Data as Account);
            }
            break;
        }
      }
      catch(COMException ex)
      {
        ClientStation.Log.Debug("WebPage.ModuleOnNotify() - exception trying to navigate", ex);
      }
      catch(Exception ex)
      {
        if (Util.IsCriticalException(ex))
        {
            throw;
        }
        ClientStation.Log.Warn("WebPage.ModuleOnNotify() - exception trying to navigate", ex);
      }
    }
    #endregion

    #region Client Station context menu event handler
    /// <summary>
    /// Adds module launch entries for the instruments last selected by the toolbar or by page
    /// script.
    /// </summary>
    protected override void ModuleBuildContextMenu(object sender, ContextMenuStrip menu)
    {
      if (_selectedInstruments != null)
      {
          ContextMenuHelper.AddModulesMenuSection(menu.Items, 
              menu.ImageList, 
              _selectedInstruments, 
              ContextMenuModule_OnClick, 
              this.ModuleItem, 
              _modulePlacementFunctionBuilder.ModulePlacementCallback, 
              false);
      }
    }
    #endregion

    #region Misc methods
    /// <summary>
    /// Refreshes now or later. While suspended without a postponed suspend, the refresh is only
    /// flagged for ModuleResume. Otherwise a forced refresh always runs, and an unforced one runs
    /// only when the page is complete or uninitialized.
    /// </summary>
    private void Refresh2(bool forceRefresh)
    {
      if(ModuleIsSuspended && !_suspendWasPostponed)
      {
        _refreshPending = true;
      }
      else
      {
        ClientStation.Log.Debug("WebPage.Refresh2() - Refresh");
        if(   forceRefresh 
           || webBrowser.ReadyState == WebBrowserReadyState.Complete 
           || webBrowser.ReadyState == WebBrowserReadyState.Uninitialized)
        { 
          _refreshPending = false;
          webBrowser.Refresh(WebBrowserRefreshOption.Normal);
        }
        else
        {
          ClientStation.Log.Info("WebPage.Refresh2() - skipped Refresh. Was busy");
        }
      }
    }

    /// <summary>
    /// For integrated modules that do not use the browser interface, a request for a new browser
    /// window is turned into a module launch, and a URL that resolves to no module is cancelled.
    /// </summary>
    private void webBrowser_NewWindow3(
      object sender, 
      WebBrowserNewWindow3EventArgs e)
    {
      if (IsIntegratedWebModule())
      {
        if (!ModuleItem.CheckOA(ObjectAttributes.UseBrowserInterface))
        {
          bool reuseExisting = false;
          // Relative URIs get an empty scheme and fall into the default branch as unsupported.
          var urlScheme = e.Url.IsAbsoluteUri ? e.Url.Scheme : "";
          string url = e.Url.ToString();
          var queryString = Util.GetUrlQueryPart(url);

          // Everything after the first colon is kept, so "module:Quotes?x=1" becomes "Quotes?x=1",
          // and the query is then removed, leaving the module name "Quotes".
          var indexOfColon = url.IndexOf(":", StringComparison.Ordinal);
          if (indexOfColon >= 0)
          {
            url = e.Url.ToString().Substring(indexOfColon + 1);
          }
         
          Util.RemoveUrlQueryPart(ref url);

          string moduleName = "";

          switch (urlScheme)
          {
            case "module":
                moduleName = url;
                break;

            case "http":
            case "https":
                // For web URLs the shell resolves the module name and replaces queryString with
                // the query it extracts.
                moduleName = Shell.GetModuleNameFromUrl(e.Url.ToString(), out queryString);
                break;

            case "activex":
                // Only the one ActiveX file name known to HandleMibeVioLevel2TradeModuleUrl is
                // mapped to a module; any other activex URL is reported as unsupported.
                if (!HandleMibeVioLevel2TradeModuleUrl(url, ref moduleName, ref queryString, ref reuseExisting))
                {
                    ClientStation.Log.Error("WebPage: Unsupported protocol type: " + e.Url);
                    UserMessage.Error(ClientStation.Strings.BrowserUnsupportedProtocolType);
                }
                break;

            case "help":
            default:
                ClientStation.Log.Error("WebPage: Unsupported protocol type: " + e.Url);
                UserMessage.Error(ClientStation.Strings.BrowserUnsupportedProtocolType);
                break;
          }
          // An empty module name means the URL was not mapped, so the new window is refused.
          if(moduleName.Length > 0)
          {
            IModule module = Shell.LaunchModule(moduleName,
              ModuleParameterHelper.CreateModuleParameters(queryString,
              ModuleItem),
              reuseExisting ? LaunchState.ReuseExisting : LaunchState.Default,
              ModuleStatistics);
            // The new window is pointed at this browser's own automation object, and Cancel is set
            // to false.
            e.PpDisp = InternalBrowser.Application;
            InternalBrowser.RegisterAsBrowser = true;
            e.Cancel = false; // processed ok!
          }
          else
          {
            ClientStation.Log.Warn("Module attempted to navigate to an unauthorized URL. Navigation canceled.");
            e.Cancel = true;
          }
        }
      }
    }

    /// <summary>
    /// Handles window-close URLs, queues navigations while suspended, routes help links to help
    /// modules and sets the wait cursor for normal loads.
    /// </summary>
    private void webBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
    {
      if(e.Url.ToString().StartsWith("javascript:window.close",StringComparison.InvariantCultureIgnoreCase))
      {
        // A javascript:window.close navigation is cancelled and treated like the browser handle
        // being destroyed, which asks the shell to close the module once.
        webBrowser_HandleDestroyed(sender,EventArgs.Empty);  // workaquand for CST-5412
        e.Cancel = true;
        return;
      }
      _navigateErrorOccured = false;
      // While truly suspended, every navigation other than about:blank is cancelled and queued.
      // about:blank passes because ModuleSuspend uses it to empty the page.
      if(ModuleIsSuspended && !_suspendWasPostponed  && !AboutBlank.Equals(e.Url.ToString(), StringComparison.OrdinalIgnoreCase))
      {
        string url = e.Url.ToString();
        string tarName = e.TargetFrameName != null ? e.TargetFrameName : "";
        // Only the latest URL per frame is kept: navigating "" to A and then "" to B leaves only B
        // queued for that frame.
        foreach(string prev in _suspendFrame)
        {
          if(prev.Equals(tarName))
          {
            // webBrowser always frames a target. It does not have a default one.
            int prevIdx = _suspendFrame.IndexOf(prev);
            _suspendUrl.RemoveAt(prevIdx);
            _suspendFrame.RemoveAt(prevIdx);
            break;
          }
        }
        // store the frame name: the frame must be restored when module is resumed
        _suspendUrl.Add(url);
        _suspendFrame.Add(tarName);
        e.Cancel = true;
      }
      else if (IsHelpModule)
      {
        // When a help link was routed to another help module the cursor is left unchanged;
        // otherwise the page loads here with the wait cursor.
        if (!LaunchHelpModule(e))
        {
          Cursor.Current = Cursors.WaitCursor;
        }
      }
      else
      {
        Cursor.Current = Cursors.WaitCursor;
      }
    }

    /// <summary>
    /// Maps the one known ActiveX trade URL to the preferred CFD trade module and rewrites its
    /// query. Returns true whenever the URL starts with that file name, even when no symbol is
    /// given and the query is left unchanged.
    /// </summary>
    private bool HandleMibeVioLevel2TradeModuleUrl(string moduleUrl, ref string newModuleName, ref string queryString, ref bool reuseExisting)
    {
        bool activeXModuleServed = false;
        if (moduleUrl.StartsWith("IITCFDTrade10.ocx", StringComparison.OrdinalIgnoreCase))
        {
            activeXModuleServed = true;
            newModuleName = moduleUrl;
            // Only the file name is replaced; any text after it in moduleUrl stays in the new
            // module name.
            newModuleName = newModuleName.Replace("IITCFDTrade10.ocx", ModuleNames.TradeCfdsPreferred);
            var moduleParameters = ModuleParameterHelper.CreateModuleParameters(queryString, ModuleItem);
            var symbol = moduleParameters.Symbol;
            if (symbol.Length > 0)
            {
                var amountString = moduleParameters["shares"];
                var orderPriceString = moduleParameters["orderprice"];

                // Reuse the existing module - we already have ADF for level 2 connected to the stream.
                var noReuseOfModuleNow = moduleParameters["noreuseofmodule"];
                // An existing module is reused unless noreuseofmodule is "1".
                reuseExisting = noReuseOfModuleNow != "1";
                // Symbols ending in ".L" are converted, e.g. "VOD.L" becomes "VOD:xlon". Any other
                // symbol gives a warning and is cleared, yet the module is still launched.
                if (symbol.EndsWith(".L", StringComparison.Ordinal))
                {
                    symbol = symbol.Replace(".L", ":xlon");
                }
                else
                {
                    ShellShowMessage("Only London Stock Exchange is supported for Level2 module", UserMessageType.Warning);
                    symbol = "";
                }

                moduleParameters["AccountType"] = "DMA";
                moduleParameters.Symbol = symbol;
                moduleParameters.InstrumentType = InstrumentTypes.Stock;
                try
                {
                    // Amount is parsed with the current culture, order price with the en-us
                    // culture.
                    moduleParameters.Amount = Convert.ToDouble(amountString);
                    moduleParameters.OrderPrice = Convert.ToDouble(orderPriceString, new CultureInfo("en-us"));
                }
                catch (Exception ex)
                {
                    if (Util.IsCriticalException(ex))
                    {
                        throw;
                    }

                    // If either value fails to parse, both fall back: amount 0 and order price
                    // Double.MinValue.
                    moduleParameters.Amount = 0;
                    moduleParameters.OrderPrice = Double.MinValue;
                }
                // The edited parameters are turned back into a query string that the caller passes
                // to Shell.LaunchModule.
                queryString = ModuleParameterHelper.GetUrlPathOrQuery(moduleParameters);
            }
        }
        return activeXModuleServed;
    }

    /// <summary>
    /// Returns true for http or https links aimed at one of the five help frames. When the frame
    /// belongs to another help module, that module is launched or reused and this navigation is
    /// cancelled; when it belongs to this module, the page loads here.
    /// </summary>
    private bool LaunchHelpModule(WebBrowserNavigatingEventArgs e)
    {
      bool isHelpModule = false;
      string urlScheme = e.Url.Scheme;
      // A null frame name becomes "<null>", which matches no help frame, so such links load
      // normally.
      string targetFrameName = (e.TargetFrameName != null) ? e.TargetFrameName : "<null>";

      if (IsHttpOrHttps(urlScheme) && IsHelpTargetFrame(targetFrameName))
      {
        isHelpModule = true;
        // if any of the help module are being loaded in a new page (i.e. by a link),
        // then launch as a new module, but using Fullscreen launch

        var queryString = e.Url.Query;

        // Example: the index module following a link into frame "content" launches or reuses the
        // contents module with the link's query instead of loading it itself.
        if (!StringHelper.AreEqual(ModuleItem.ModuleName, ModuleNames.HelpContents) &&
            StringHelper.AreEqual(targetFrameName, "content"))
        {
          Shell.LaunchModule(ModuleNames.HelpContents, 
            ModuleParameterHelper.CreateModuleParameters(queryString,ModuleItem),
            LaunchState.ReuseExisting, ModuleStatistics);
          e.Cancel = true;
        }
        else if (!StringHelper.AreEqual(ModuleItem.ModuleName, ModuleNames.HelpContentList) &&
            StringHelper.AreEqual(targetFrameName, "toc"))
        {
          Shell.LaunchModule(ModuleNames.HelpContentList,
            ModuleParameterHelper.CreateModuleParameters(queryString,ModuleItem),
            LaunchState.ReuseExisting, ModuleStatistics);
          e.Cancel = true;
        }
        else if (!StringHelper.AreEqual(ModuleItem.ModuleName, ModuleNames.HelpIndex) &&
            StringHelper.AreEqual(targetFrameName, "index"))
        {
          Shell.LaunchModule(ModuleNames.HelpIndex, 
            ModuleParameterHelper.CreateModuleParameters(queryString,ModuleItem), 
            LaunchState.ReuseExisting, ModuleStatistics);
          e.Cancel = true;
        }
        else if (!StringHelper.AreEqual(ModuleItem.ModuleName, ModuleNames.HelpSearch) &&
            StringHelper.AreEqual(targetFrameName, "search"))
        {
          Shell.LaunchModule(ModuleNames.HelpSearch, 
            ModuleParameterHelper.CreateModuleParameters(queryString,ModuleItem), 
            LaunchState.ReuseExisting, ModuleStatistics);
          e.Cancel = true;
        }
        else if (!StringHelper.AreEqual(ModuleItem.ModuleName, ModuleNames.HelpGlossary) &&
            StringHelper.AreEqual(targetFrameName, "glossary"))
        {
          Shell.LaunchModule(ModuleNames.HelpGlossary, 
            ModuleParameterHelper.CreateModuleParameters(queryString,ModuleItem), 
            LaunchState.ReuseExisting, ModuleStatistics);
          e.Cancel = true;
        }
      }
      return isHelpModule;
    }

    /// <summary>
    /// Scheme check for http or https, ordinal and case-insensitive.
    /// </summary>
    private static bool IsHttpOrHttps(string urlType)
    {
      var isHttp = string.Compare(urlType, "http", StringComparison.OrdinalIgnoreCase) == 0 ||
                   string.Compare(urlType, "https", StringComparison.OrdinalIgnoreCase) == 0;
      return isHttp;
    }

    /// <summary>
    /// Frame names are compared case-insensitively here, while LaunchHelpModule compares them again
    /// with StringHelper.AreEqual.
    /// </summary>
    private static bool IsHelpTargetFrame(string targetFrameName)
    {
      var isHelp = string.Compare(targetFrameName, "content", StringComparison.OrdinalIgnoreCase) == 0 ||
                   string.Compare(targetFrameName, "toc", StringComparison.OrdinalIgnoreCase) == 0 ||
                   string.Compare(targetFrameName, "index", StringComparison.OrdinalIgnoreCase) == 0 ||
                   string.Compare(targetFrameName, "search", StringComparison.OrdinalIgnoreCase) == 0 ||
                   string.Compare(targetFrameName, "glossary", StringComparison.OrdinalIgnoreCase) == 0;
      return isHelp;
    }

    private void DisplayUrlErrorMessage()
    {
      ShellShowMessage(ClientStation.Strings.BrowserUrlError,UserMessageType.Warning);
    }
    /// <summary>
    /// Status 404 gets its own message and every other status code gets the general page error
    /// message.
    /// </summary>
    private void DisplayErrorMessage(
      WebBrowserNavigateErrorEventArgs e)
    {
      int errorcode = Convert.ToInt32(e.StatusCode);
      if(errorcode == 404)
      {
        // Invalid webpage chosen by user; use message specific to this problem
        ShellShowMessage(ClientStation.Strings.BrowserPage404Error,UserMessageType.Warning);
      }
      else
      {
        // show message for the following list of errors:

        // * 401 Unauthorized
        // * 403 Forbidden
        // * 410 Gone  
        // * 412 Precondition failed
        // * 413 Request entity too large
        // * 414 Request URI too large
        // * 451 Unavailable for legal reasons (retrieved from https://httpstatuses.com/4xx)

        // * 302 Some date problem? (Workitem 110080)
        ShellShowMessage(ClientStation.Strings.BrowserPageError, UserMessageType.Warning);
      }
    }

    /// <summary>
    /// Reacts to failed navigations except those to about:blank: it resets the cursor and caption,
    /// forces a web server login or shows a message, and always notifies the shell with the module
    /// name and status code.
    /// </summary>
    private void webBrowser_NavigateError(
      object sender, 
      WebBrowserNavigateErrorEventArgs e)
    {
     // Cancelled first, so this handler deals with every error of a non-blank page itself.
     e.Cancel = true;

      string targetUrl = e.Url;
      if (targetUrl == AboutBlank)
        return;

      Cursor.Current = Cursors.Default;
      int errorcode = Convert.ToInt32(e.StatusCode);

      if (errorcode != (int) HttpStatusCode.OK)
      {
        // A login is forced only for a 406 status on the first error since the last navigation,
        // for integrated modules that are not external ASP pages; a second 406 before any new
        // navigation shows the error message instead.
        bool bNeedAuthenticate = (_navigateErrorOccured == false) && 
                (errorcode == (int)HttpStatusCode.NotAcceptable) &&
                IsIntegratedWebModule() && 
                !ModuleItem.IsExternalAspPage();

        // The flag also keeps webBrowser_DocumentTitleChanged from changing the caption until
        // webBrowser_Navigating clears it.
        _navigateErrorOccured = true;
        ShellSetCaption(ModuleItem.DisplayName);
        // Statuses 500 and 442 are neither logged nor shown to the user, but still reach the shell
        // notification below.
        if (errorcode != 500 && errorcode != 442) // 442 proxy required for some institutions
        {
          ClientStation.Log.WarnFormat("Failed to retrieve a web page {0}. Error={1} {2}", e.Url, e.StatusCode, e.StatusCodeText);
          
          if (bNeedAuthenticate)
          {
            Shell.ForceWebServerLogin();
          }
          else
          {
            DisplayErrorMessage(e);
          }
        }
        //  Notify handlers that the URL failed
        ClientStation.Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.ModuleNavigateError,
            new Tuple<string, int>(ModuleItem.ModuleName, errorcode)));
      }
    }

    /// <summary>
    /// Sets the module caption from the page title unless a navigation error happened. A title
    /// equal to about:blank, or one starting with "http" in an integrated module, shows the display
    /// name followed by "...".
    /// </summary>
    private void webBrowser_DocumentTitleChanged(object sender, EventArgs e)
    {
      if (!_navigateErrorOccured)
      {
        // The title change of the about:blank page loaded during a real suspend is ignored, so the
        // caption is kept.
        if (ModuleIsSuspended && !_suspendWasPostponed && !_suspendPending)
        {
          return; // because we do aboutblank (in suspend) just before doc load complete
        }

        if ((string.Compare(webBrowser.DocumentTitle,
                AboutBlank,
                ignoreCase: true,
                culture: CultureInfo.InvariantCulture) == 0) ||
            (IsIntegratedWebModule() &&
             webBrowser.DocumentTitle.ToLower(CultureInfo.InvariantCulture).IndexOf("http") == 0))
        {
          ShellSetCaption(ModuleItem.DisplayName + "...");
        }
        else
        {
          try
          {
            // The title may contain "{0}" for the display name, e.g. "Orders {0}" becomes "Orders
            // Trading". A title with bad braces throws FormatException, which is logged and leaves
            // the caption unchanged.
            string s = string.Format(webBrowser.DocumentTitle, ModuleItem.DisplayName);
            if (s.Length == 0)
            {
              // Eliminate empty caption text because default caption options would be used.
              s = " ";
            }
            ShellSetCaption(s);
          }
          catch (FormatException ex)
          {
            ClientStation.Log.Warn(
            "WebPage.webBrowser_TitleChange(). Title: \"" + webBrowser.DocumentTitle + "\"",
            ex);
          }
        }
      }
    }

    /// <summary>
    /// The flag makes the shell kill request happen at most once, even when the handler is entered
    /// again or is also called from webBrowser_Navigating.
    /// </summary>
    private void webBrowser_HandleDestroyed(object sender, EventArgs e)
    {
      if(!_shellKilledMe) // Do this ontly once (even if it is reentr)
      {
        _shellKilledMe = true;
        ShellKillMe();
      }
    }

    /// <summary>
    /// Notify about progress of the browser control
    /// </summary>
    private void webBrowser_ProgressChanged(object sender,
      WebBrowserProgressChangedEventArgs e)
    {
      // controlling environment informs us about progress of loading the module.
      if((e.MaximumProgress > 0) && (e.CurrentProgress >= 0))
      {
        // Once the page is complete the module counts as initialized; any earlier progress tells
        // the shell it is still finishing.
        if(webBrowser.ReadyState == WebBrowserReadyState.Complete)
          // the web page is ready
        {
          ClientStation.Shell.Notify(this,
            new NotifyEventArgs(ClientStationEvent.ModuleInitialized,
            ModuleItem.ModuleName));
        }
        else
          // otherwise the web browser is still trying to load the page
        {
          ClientStation.Shell.Notify(this,
            new NotifyEventArgs(ClientStationEvent.ModuleFinalizeInitialization,
            ModuleItem.ModuleName));
        }
      }
    }


    /// <summary>
    /// For real pages it records the URL, binds the document and reports the module initialized.
    /// For about:blank it only binds the document. In both cases a suspend that was postponed
    /// during loading is carried out at the end.
    /// </summary>
    private void webBrowser_DocumentCompleted(object sender, 
      WebBrowserDocumentCompletedEventArgs e)
    {
      if(e.Url.ToString() != AboutBlank)
      {
        Cursor.Current = Cursors.Default;
        // Saved for the default resume path in ModuleResume.
        _lastNavigatedToUrl = webBrowser.Url.ToString();
        // Rebinding only when the document object changed avoids resetting the UI handler on every
        // frame completion.
        if(Document != webBrowser.Document)
        {
          Document = webBrowser.Document;
        }
        // we will report the module to be initialized when the web page is ready
        ClientStation.Shell.Notify(this,
          new NotifyEventArgs(ClientStationEvent.ModuleInitialized,
          ModuleItem.ModuleName));
        // The suspend requested while loading is now due and runs below once the document is
        // bound.
        if (_suspendWasPostponed)
        {
          _suspendPending = true;
        }
      }
      else
      {
        if(Document != webBrowser.Document)
        {
          Document = webBrowser.Document;
        }
      }
      if (_suspendPending)
      {
        _suspendPending = false;
        // ModuleSuspend is called with the browser no longer busy, so it takes the script or
        // about:blank path instead of postponing again.
        ModuleSuspend();
      }
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Sets the web brower to the initial view.
    /// </summary>
    public void Home()
    {
      // Runs only for URL-type modules. The URL is built from the item URL plus either template
      // formatting or appended parameters, then shell defaults and, for integrated modules,
      // session and persistence parameters. Any non-critical failure shows the URL error message.
      ShellSetCaption(ModuleItem.DisplayName);
      if(ModuleItem.ModuleTypeId == ClientModuleType.Url)
      {
        try
        {
          string url = ModuleItem.Url;

          Parameters.CompatibleParametersFilter = ModuleItem.CompatibleParameters;

          // The template check uses the URL with UrlPath appended, so a template tag in either
          // part selects template formatting.
          string temp = url;
              // for detecting if template tags / editable CST configs are in the url
          if(!string.IsNullOrEmpty(Parameters.UrlPath))
          {
                  // add a url path onto the url (if it's not empty)
            temp = Util.AddUrlPath(temp, Parameters.UrlPath);
          }
          // Template URLs get the parameters placed into their tags; other URLs get the parameter
          // path or query appended.
          if(ModuleParameterHelper.IsTemplateParameterUrl(temp))
          {
            url = ModuleParameterHelper.FormatTemplateUrl(temp, Parameters);
          }
          else
          {
            string parameters =
              ModuleParameterHelper.GetUrlPathOrQuery(Parameters);

            Util.AddUrlParameters(ref url, parameters);
          }
          if(!ModuleItem.IsSingleSignOnModule)
          {
            ModuleParameterHelper.AddDefaultUrlParameters(Shell, ref url);
          }

          if(IsIntegratedWebModule())
          {
            // Prepare parameters added to request orders from web modules.
            Util.AddUrlParameter(ref url, "urlPersist", _urlPersist);
            Util.AddUrlParameter(ref url, "owner_id", Shell.SessionInfo.PartnerId);

            if(!ModuleItem.CheckOA(ObjectAttributes.RealUrl))
            {
                // By operator precedence this reads (external ASP page and entitlements accessed)
                // or XmlUrl, so XmlUrl modules qualify regardless of the other two attributes.
                if (ModuleItem.IsExternalAspPage() &&
                    !ModuleItem.CheckOA(ObjectAttributes.DoesNotAccessEntitlements) ||
                    ModuleItem.CheckOA(ObjectAttributes.XmlUrl))
                {
                    if (!ModuleItem.CheckOA(ObjectAttributes.DirectLogin))
                    {
                        Util.AddUrlParameter(ref url, "user_id", Shell.SessionInfo.UserId);
                        Util.AddUrlParameter(ref url, "session_id", Shell.SessionInfo.SessionId);
                        Util.AddUrlParameter(ref url, "client_id", Shell.SessionInfo.ClientId); // workitem 594 - send client_id to Web
                    }
                }

                // The client_id is added only if the URL does not already carry it, so it is never
                // sent twice.
                if ((ModuleItem.CompatibleParameters & CompatibleParameters.ClientAccount2) == CompatibleParameters.ClientAccount2)
                {
                  string query = Util.GetUrlQueryPart(url);
                  // If software compatible with Client Master, send Client Id if provided
                  if (!Util.HasUrlParameter(query, "client_id"))
                  {
                    Util.AddUrlParameter(ref url, "client_id", Shell.SessionInfo.ClientId); // workitem 594 - send client_id to Web
                  }
                }
            }
            else if(ModuleItem.CheckOA(ObjectAttributes.DoesNotAccessEntitlements))
            {
              // only if pointing to real URL but should be able to access the AdminData
              Util.AddUrlParameter(ref url, "user_id", Shell.SessionInfo.UserId);
              Util.AddUrlParameter(ref url, "user_session_cookie", Shell.SessionInfo.GetSessionCookie());
            }
            Util.AddUrlParameter(ref url, "module_id", ModuleItem.ModuleItemId);
          }
          // An earlier shell message is cleared before the new navigation starts.
          ShellHideMessage();
          SetUrl(url,"");
        }
        catch(Exception ex)
        {
          if (Util.IsCriticalException(ex))
          {
              throw;
          }
          DisplayUrlErrorMessage();
        }
      }
    }



    /// <summary>
    /// Wrapper for set URL....
    /// </summary>
    /// <param name="url">Destination URL</param>
    /// <param name="frame">Frame. A null value means to change in complete main window</param>
    public void SetUrl(string url, string frame)
    {
      // Navigates the browser to url in frame, where null means the main window. XmlUrl modules
      // without RealUrl or DirectLogin send their query as a form POST. Argument and COM
      // exceptions from the browser are logged and not rethrown, and the cursor is always reset to
      // default at the end.
      try
      {
        Cursor.Current = Cursors.WaitCursor;
        if(frame == null)
            frame = String.Empty;
        if(webBrowser != null)
        {
          // Without a bound document the browser first goes to about:blank so DocumentCompleted
          // can bind one and install the UI handler.
          if(Document == null)
            webBrowser.Navigate(AboutBlank); // restart surf session.
 
          // first request must be sent as HTTP get
          //  else the following post data will cause an exception in directory objects
          if((ModuleItem.CheckOA(ObjectAttributes.RealUrl) == false &&
            ModuleItem.CheckOA(ObjectAttributes.XmlUrl) == true) &&
            !ModuleItem.CheckOA(ObjectAttributes.DirectLogin))
          {
            // Check for parameter delimeter
            int i = url.IndexOf('?');
            if(i >= 0)
            {
              // need to pass the AJAX data with a POST http action
              // so we have to  do it separately
              string parameters = url.Substring(i + 1);
              string headers =
                "Content-Type: application/x-www-form-urlencoded\r\n";
              byte[] postData = Encoding.ASCII.GetBytes(parameters);
              url = url.Remove(i);

              webBrowser.Navigate(url, frame, postData, headers);
            }
            else
            {
              webBrowser.Navigate(url, frame);
            }
          }
          else
          {
            webBrowser.Navigate(url, frame);
          }
        }
        else
        {
          ClientStation.Log.Warn(
            ModuleItem.ModuleName + " is navigating while browser is undefined. (" + url + ")");
        }
      }
      catch(ArgumentException ex)
      {
        // don't raise an exception for this, just the error log

            // was for: "An invalid target frame was specified.  The target frame must have already been created.
        // Workitem 11461: This is causing intermittent crashes of ClientStaion?
        ClientStation.Log.Warn("WebPage.SetUrl() - Navigate2 failed", ex);
      }
      catch(COMException ex)
      {
        // don't raise an exception for this, just the error log
        // was for: "An invalid target frame was specified.  The target frame must have already been created.
        ClientStation.Log.Warn("WebPage.SetUrl() - Navigate2 failed", ex);
      }
      finally
      {
        Cursor.Current = Cursors.Default;
      }
    }

    #endregion

    /// <summary>
    /// True unless the module has RealUrl without DoesNotAccessEntitlements; this one test decides
    /// URL parameters, host UI flags, context menus, the external object and new window handling.
    /// </summary>
    private bool IsIntegratedWebModule()
    {
      return (ModuleItem.CheckOA(ObjectAttributes.RealUrl) == false || (Convert.ToBoolean(ModuleItem.CheckOA(ObjectAttributes.DoesNotAccessEntitlements))));
    }

    /// <summary>
    /// Sets the browser zoom to match the display DPI; SetSize calls it each time page script
    /// resizes the module.
    /// </summary>
    private void SetDefaultZoomFactor()
    {
      if (webBrowser == null)
      {
        return;
      }

      double scale = UIHelper.Get96DpiScaleFactor(webBrowser).Width;
      // The scale factor is applied once. At 1.25 the zoom is (int)(1.25 * 100) = 125
      // percent.
      webBrowser.SetZoomFactor((int)(scale * 100));
    }

    #endregion
    
    #region ICustomDoc implementation
    #region IDocHostUIHandler Members

    /// <summary>
    /// Bit flags combined into DOCHOSTUIINFO.dwFlags by GetHostInfo.
    /// </summary>
    const uint DOCHOSTUIFLAG_NO3DBORDER = 0x00000004; // Disables the 3-D border of the document.
    const uint DOCHOSTUIFLAG_SCROLL_NO = 0x00000008; // Disables scroll bars.
    const uint DOCHOSTUIFLAG_DISABLE_SCRIPT_INACTIVE = 0x00000010; // Disables script execution while the page is inactive.
    const uint DOCHOSTUIFLAG_THEME = 0x00040000; // Uses themed controls.


    /// <summary>
    /// Returns 1 for menu ids 2 and 4, and for modules that are not integrated; returns 0 for the
    /// other menus of integrated modules.
    /// </summary>
    int Interop.IDocHostUIHandler.ShowContextMenu(
      uint dwID,
      ref Interop.POINT ppt,
      object pcmdtReserved,
      object pdispReserved)
    {
      if(dwID == 4 || dwID == 2)
      {
        return 1; // prohibit viewing source and selection modification options on click RMB on the web module
      }
      else if(IsIntegratedWebModule() == false)
      {
        return 1; // prohibit browser context menu on click RMB if module should force the use of a Web browser interface.
      }
      else
      {
        return 0; // standard context menu default behavior
      }
    }

    /// <summary>
    /// The three flags are first OR-ed into the incoming value. Integrated modules then get the
    /// theme flag alone, dropping the other two and any flags set before; other modules keep the
    /// OR-ed set with the no-scroll flag cleared.
    /// </summary>
    int Interop.IDocHostUIHandler.GetHostInfo(
            ref Interop.DOCHOSTUIINFO pInfo)
    {
            pInfo.dwFlags |= (DOCHOSTUIFLAG_THEME | 
                DOCHOSTUIFLAG_DISABLE_SCRIPT_INACTIVE | 
                DOCHOSTUIFLAG_NO3DBORDER);
      if(IsIntegratedWebModule())
      {
        pInfo.dwFlags = DOCHOSTUIFLAG_THEME;
      }
      else
      {
        pInfo.dwFlags &= ~(DOCHOSTUIFLAG_SCROLL_NO);
      }
      return 0;
    }

    int Interop.IDocHostUIHandler.ShowUI(
            uint dwID,
            object pActiveObject,
            object pCommandTarget,
            object pFrame,
            object pDoc)
    {
      return 0;
    }

    int Interop.IDocHostUIHandler.HideUI()
    {
      return 0;
    }

    int Interop.IDocHostUIHandler.UpdateUI()
    {
      return 0;
    }

    public int EnableModeless(
            bool fEnable)
    {
      return 0;
    }

    int Interop.IDocHostUIHandler.OnDocWindowActivate(
            bool fActivate)
    {
      return 0;
    }


    int Interop.IDocHostUIHandler.OnFrameWindowActivate(
            bool fActivate)
    {
      return 0;
    }


    int Interop.IDocHostUIHandler.ResizeBorder(
            ref Interop.RECT prcBorder,
            object pUIWindow,
            bool fFrameWindow)
    {
      return 0;
    }

    int Interop.IDocHostUIHandler.TranslateAccelerator(
            ref Interop.MSG lpMsg,
            ref Guid pGuidCmdGroup,
            uint nCmdID)
    {
      // translate accelerators as ClientStation hot keys
      // only WM_KEYDOWN message (WPARALL is a virtual code)

      if(Interop.WM_KEYDOWN != lpMsg.message)
      {
        return 1; // let the IE use msg
      }

      // The key code sits in the low byte of wParam and is added to the current modifier flags,
      // e.g. Control plus 'P' gives Keys.Control | Keys.P, which the shell checks against its key
      // bindings.
      var virtualKey = (int) lpMsg.wParam.ToInt64() & 0xFF;
      var keyData = (Keys) (Control.ModifierKeys + virtualKey);
      // Returning 0 reports the key as handled so the browser does not act on it; keys the shell
      // used and keys KeyCodeHelper flags both end here.
      if(ClientStation.Shell.PerformKeyAction(keyData))
      {
         return 0; // successfully translated
      }

      if (KeyCodeHelper.IsDangerousKey(virtualKey, Control.ModifierKeys))
      {
        return 0;
      }

      return 1;
    }

    int Interop.IDocHostUIHandler.GetOptionKeyPath(
            out string pchKey,
            uint dw)
    {
      pchKey = null;
      return 1;
    }

    int Interop.IDocHostUIHandler.GetDropTarget(
            object pDropTarget,
            out object ppDropTarget)
    {
      ppDropTarget = null;
      return 1;
    }

    /// <summary>
    /// Integrated modules get one WebExternal object, created on first request and reused
    /// afterwards until Dispose releases it; other modules get null.
    /// </summary>
    int Interop.IDocHostUIHandler.GetExternal(out object ppDispatch)
    {
      if(IsIntegratedWebModule())
      {
        if(_externalObject == null)
        {
          _externalObject = new WebExternal(this);
        }
        ppDispatch = _externalObject;
      }
      else
      {
        ppDispatch = null;
      }
      return 0;
    }

    int Interop.IDocHostUIHandler.TranslateUrl(
            uint dwTranslate,
      string pchURLIn,
      out string ppchURLOut)
    {
      ppchURLOut = null;
      return 1;
    }

    int Interop.IDocHostUIHandler.FilterDataObject(
      object pDO,
      out object ppDORet)
    {
      ppDORet = null;
      return 1;
    }
    #endregion
    #endregion

    #region IWebExternal members
    /// <summary>
    /// Looks up a persisted value by name, case-insensitively; a null name or an unknown name
    /// returns the empty string.
    /// </summary>
    public string GetPersistData(string name)
    {
      if(name != null)
      {
        for(int i = 0; i < _webPersistName.Count; i++)
        {
          if(
            string.Compare(name, _webPersistName[i], true,
            CultureInfo.InvariantCulture) == 0)
          {
            return _webPersistData[i];
          }
        }
      }
      return "";
    }
    #region IWebPageContent Members

    bool IWebExternal.IsModulePresent(string moduleName)
    {
      return (Shell != null && Shell.IsModulePresent(moduleName, true));
    }

    /// <summary>
    /// Adds, replaces or removes a persisted value. Names are trimmed and lowercased before the
    /// exact match, e.g. " UrlPersist " is stored as "urlpersist". Empty data removes the entry.
    /// The shell is told the state changed for any non-null pair, even when the name trims to
    /// empty.
    /// </summary>
    void IWebExternal.SetPersistData(string name, string data)
    {
      if(_moduleUnLoadHandlerCalled == false)
      {
        // Ignore any incoming notificatiosn after unload 
        
        if(null != name && null != data)
        {
          bool nameFound = false;
          name = name.ToLower(CultureInfo.InvariantCulture).Trim();
          data = data.Trim();

          if(name.Length > 0)
          {
            int found = 0;
            // After the loop, found is the matching index, or the list count when no name matched,
            // in which case nameFound stays false.
            for(; found < _webPersistName.Count; found++)
            {
              if(name == _webPersistName[found])
              {
                nameFound = true;
                break;
              }
            }
            if(data.Length > 0)
            {
              if(nameFound)
              {
                _webPersistData[found] = data;
              }
              else
              {
                _webPersistName.Add(name);
                _webPersistData.Add(data);
              }
            }
            else
            {
              if(nameFound)
              {
                _webPersistName.RemoveAt(found);
                _webPersistData.RemoveAt(found);
              }
            }
          }
          ClientStation.Shell.Notify(this,
            new NotifyEventArgs(ClientStationEvent.ScriptStatePersisted,
            ModuleItem.ModuleName));
        }
      }
    }

    /// <summary>
    /// Empties both lists together so they stay paired; the shell is not notified here.
    /// </summary>
    void IWebExternal.ClearPersistData()
    {
      _webPersistName.Clear();
      _webPersistData.Clear();
    }

    /// <summary>
    /// Web module settings are stored per module name through the settings provider service;
    /// without that service, SetWebModuleSettings does nothing and GetWebModuleSettings returns an
    /// empty string.
    /// </summary>
    void IWebExternal.SetWebModuleSettings(string data)
    {
      IWebModuleSettingsProvider webModuleSettingsProvider = ServiceProvider.GetService<IWebModuleSettingsProvider>();
      if (webModuleSettingsProvider != null)
      {
        webModuleSettingsProvider.SetSetting(ModuleItem.ModuleName, data);
      }
    }

    string IWebExternal.GetWebModuleSettings()
    {
      IWebModuleSettingsProvider webModuleSettingsProvider = ServiceProvider.GetService<IWebModuleSettingsProvider>();
      if (webModuleSettingsProvider != null)
      {
        return webModuleSettingsProvider.GetSetting(ModuleItem.ModuleName);
      }
      return string.Empty;
    }

    /// <summary>
    /// Returns the entered text only when the dialog ends with OK; cancel or close gives an empty
    /// string.
    /// </summary>
    string IWebExternal.ShowPrompt(string title, string message)
    {
      using(PromptDialog dlg = new PromptDialog(title, message))
      {
        if(DialogResult.OK == dlg.ShowDialog(this))
        {
          return dlg.inputText;
        }
      }
      return string.Empty;
    }

    bool IWebExternal.ShowConfirm(string message)
    {
      return (MessageBox.Show(message, string.Empty,
        MessageBoxButtons.YesNo) == DialogResult.Yes);
    }

    void IWebExternal.AcknowledgeSuspendResume()
    {
      _suspendResumeAcknowledged = true;
    }

    bool IWebExternal.IsClientStation2()
    {
      return true;
    }

    /// <summary>
    /// The new module is placed at a point 100 pixels in from the right edge and 100 down from the
    /// top of this control, converted to screen coordinates; without reuse it is launched
    /// left-stacked.
    /// </summary>
    void IWebExternal.LaunchModule(
      string moduleName,
      string parameter,
      bool reuseExisting)
    {
      var wherePoint = new Point(Size.Width - 100, 100);
      var controlLocation = new ControlLocation(PointToScreen(wherePoint), Size.Empty);
      
      Shell.LaunchModule(
          moduleName, 
          ModuleParameterHelper.CreateModuleParameters(parameter, ModuleItem),
          reuseExisting ? LaunchState.ReuseExisting : LaunchState.LeftStacked, 
          ModuleStatistics, 
          controlLocation);
    }

    /// <summary>
    /// Maps script event names to shell notifications. A classification status change notifies only
    /// when the parameter matches one of the two known test names.
    /// </summary>
    void IWebExternal.Notify(string eventType,string parameter)
    {
      if(string.IsNullOrEmpty(eventType))
          ClientStation.Log.ErrorFormat("WebPage.Notify() - Parameter eventType cannot be null or empty.");
      if (StringHelper.AreEqual(ExternalNotifyEvents.RefreshAllocationData, eventType))
      {
        Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.RefreshAllocationData));
      }
      if (StringHelper.AreEqual(ExternalNotifyEvents.ClientClassificationStatusChange, eventType))
      {
        if (ExternalNotifyParameters.AppropriatenessTestTaken == parameter)
        {
          Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.AppropriatenessTestTaken));
        }
        if (ExternalNotifyParameters.ClassificationTestTaken == parameter)
        {
          Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.ClassificationTestTaken));
        }
      }
      else
      {
        if (ClientStation.Log.IsWarnEnabled)
        {
          ClientStation.Log.WarnFormat("IWebExternal.Notify() - Unknown eventType: {0}", eventType);
        }
      }
    }

    /// <summary>
    /// The skip option is offered only for modules that both launch on startup and allow skipping
    /// at restart.
    /// </summary>
    bool IWebExternal.ShowAutoStartSkipOption()
    {
      return (ModuleItem.CheckOA(ObjectAttributes.AllowSkipAtRestart) &&
              ModuleItem.CheckOA(ObjectAttributes.LaunchOnStartup));
    }

    /// <summary>
    /// Modules that do not launch on startup always report false without asking the settings.
    /// </summary>
    bool IWebExternal.GetAutoStartSkipValue()
    {
      bool autoStartSkip = false;
      if(ModuleItem.CheckOA(ObjectAttributes.LaunchOnStartup))
      {
        autoStartSkip = Shell.Settings.GetAutoStartSkip(ModuleItem);
      }
      return autoStartSkip;
    }

    /// <summary>
    /// The skip flag is saved only for modules that launch on startup; for others the call does
    /// nothing.
    /// </summary>
    void IWebExternal.SetAutoStartSkipValue(bool skipOnStartup)
    {
      if(ModuleItem.CheckOA(ObjectAttributes.LaunchOnStartup))
      {
        // Make this module's current release "acknowledged" to Client Station
        Version localVersion = ModuleItem.LocalVersion;
        // Store startup exclusion as modifyable SessionInfo member. 
        //   For persitency it will be stored to the xml by
        //   WorkspaceManager.OnBeforeStoreWorkspaces(), event of ModuleSettingsStore
        Shell.Settings.SetAutoStartSkip(ModuleItem, skipOnStartup);
      }
    }

    void IWebExternal.CloseModule()
    {
      ShellKillMe();
    }

    void IWebExternal.RefreshHandled()
    {
      _refreshAcknowledged = true;
    }

    /// <summary>
    /// Parses instrumentList into instruments and opens the module context menu for them. Each
    /// token must hold two values split by valuesSeparator, and any token with fewer parts or one
    /// that resolves to an invalid instrument throws ArgumentException, so no menu is shown.
    /// </summary>
    void IWebExternal.ShowInstrumentContextMenu(
      string instrumentList, 
      string listSeparator,
      string valuesSeparator, 
      int x, 
      int y,
      string menuFilterSetup)
    {
      var instruments = new List<InstrumentData>();
      var instrumentTokens = instrumentList.Split(new string[] { listSeparator }, StringSplitOptions.RemoveEmptyEntries);

      for (var tokenIndex = 0; tokenIndex < instrumentTokens.Length; tokenIndex++)
      {
        var tokenValues = instrumentTokens[tokenIndex].Split(new string[] { valuesSeparator }, StringSplitOptions.RemoveEmptyEntries);

        if (tokenValues.Length < 2)
        {
          throw new ArgumentException(string.Format(
              "Unable to parse the token with index {0} inside the \"instrumentList\" parameter.\r\nToken has to consist of two parts separated by the \"{1}\" delimiter. The first part has to contain either a valid symbol name or a valid integer UIC code.\r\nThe second part has to contain either a valid integer instrument type (Dalneza.Mits2.Communication.InstrumentTypes)\r\nor a valid contract type string ('VT', 'VO', 'SH', 'SF', etc.)\r\nToken: {2}\r\nThe token found has less than two containing parts.",
              (object) tokenIndex, (object) valuesSeparator, (object) instrumentTokens[tokenIndex]));          
        }

        var uic = 0;
        var symbol = string.Empty;
        var instrumentType = 0;
        var contractType = string.Empty;

        // A value that is not an integer is taken as text: "211|1" gives uic 211 and type 1, while
        // "ABC|SH" gives the symbol "ABC" and the contract type "SH".
        if (!int.TryParse(tokenValues[0], out uic)) 
        {
          symbol = tokenValues[0];
        }
        if (!int.TryParse(tokenValues[1], out instrumentType))
        {
          contractType = tokenValues[1];
        }

        // Lookup order: by uic and type when uic is positive, else by symbol and type when the
        // type is positive, else by symbol and contract type.
        var instrument =
          uic > 0 ? Shell.Instruments.GetInstrument(uic, (InstrumentTypes)instrumentType) :
          instrumentType > 0 ? Shell.Instruments.GetInstrument(symbol, (InstrumentTypes)instrumentType) :
          Shell.Instruments.GetInstrument(symbol, contractType);

        if (instrument.IsValid)
        {
          instruments.Add(instrument);
        }
        else
        {
          throw new ArgumentException(string.Format(
              "Unable to parse the token with index {0} inside the \"instrumentList\" parameter.\r\nToken has to consist of two parts separated by the \"{1}\" delimiter. The first part has to contain either a valid symbol name or a valid integer UIC code.\r\nThe second part has to contain either a valid integer instrument type (Dalneza.Mits2.Communication.InstrumentTypes)\r\nor a valid contract type string ('VT', 'VO', 'SH', 'SF', etc.)\r\nThe following notations are only supported: symbol-instrumentType, symbol-contractType, uic-instrumentType.\r\nToken: {2}\r\n\"symbol\\UIC\" part parsed: {3}\r\n\"instrumentType\\contractType\" part parsed: {4}\r\n",
              (object) tokenIndex, (object) valuesSeparator, (object) instrumentTokens[tokenIndex], (object) tokenValues[0], (object) tokenValues[1]));
        }
      }

      ShowInstrumentContextMenu(instruments, x, y, menuFilterSetup, listSeparator);
    }

    /// <summary>
    /// Resolves the instrument with the same three-way rule as ShowInstrumentContextMenu and
    /// returns its tradable type flags as an int; unlike that method it does not check validity.
    /// </summary>
    int IWebExternal.GetTradableInstrumentTypes(string instrumentId, string instrumentOrContractType)
    {
      var idAsInt = 0;
      var instrumentIdAsStr = string.Empty;

      var instrumentTypeAsInt = 0; 
      var instrumentOrContractTypeAsStr = string.Empty;

      if (!int.TryParse(instrumentId, out idAsInt))
      {
        instrumentIdAsStr = instrumentId;
      }
      if (!int.TryParse(instrumentOrContractType, out instrumentTypeAsInt))
      {
        instrumentOrContractTypeAsStr = instrumentOrContractType;
      }

      var instrument =
          idAsInt > 0 ? Shell.Instruments.GetInstrument(idAsInt, (InstrumentTypes)instrumentTypeAsInt) :
          instrumentTypeAsInt > 0 ? Shell.Instruments.GetInstrument(instrumentIdAsStr, (InstrumentTypes)instrumentTypeAsInt) :
          Shell.Instruments.GetInstrument(instrumentIdAsStr, instrumentOrContractTypeAsStr);

      return (int)instrument.TradableInstrumentTypes;
    }

    /// <summary>
    /// Both size getters return the browser control size in pixels, or -1 once the browser has been
    /// disposed.
    /// </summary>
    int IWebExternal.GetHeight()
    {
      if (webBrowser == null)
      {
        return -1;
      }

      return webBrowser.Height;
        // dependent 100% on module format. (not size configuration)
    }
    int IWebExternal.GetWidth()
    {
      if (webBrowser == null)
      {
        return -1;
      }

      return webBrowser.Width;
    }

    /// <summary>
    /// Returns the body's scroll size only when a document and body exist and both dimensions are
    /// positive; otherwise Size.Empty.
    /// </summary>
    private Size GetDocumentSize()
    {
      HtmlDocument document = webBrowser.Document;
      if(document != null)
      {
        if(document.Body != null)
        {
          if(!document.Body.ScrollRectangle.Size.IsEmpty)
          {
            if(document.Body.ScrollRectangle.Size.Width > 0)
            {
              if(document.Body.ScrollRectangle.Size.Height > 0)
              {
                return document.Body.ScrollRectangle.Size;
              }
            }
          }
        }
      }
      return Size.Empty;
    }

    /// <summary>
    /// Resizes the module for page script. A width or height of 0 or less keeps the current value,
    /// and the result is scaled by the DPI factor, e.g. 400x300 at 1.25 becomes 500x375. Returns
    /// whether the preferred size now equals the request; with no browser it returns false.
    /// </summary>
    bool IWebExternal.SetSize(
      int width,
      int height,
    bool centerToParent)
    {
      if (webBrowser == null)
      {
        return false;
      }

      SetDefaultZoomFactor();

      ModuleSize currentSize = SizeMatters.FromSize(webBrowser.Size);
      ModuleSize newSize = new ModuleSize(width, height);
      if(width <= 0)
      {
        newSize.Width = currentSize.Width;
      }
      if(height <= 0)
      {
        newSize.Height = currentSize.Height;
      }
      double scalingFactor = UIHelper.Get96DpiScaleFactor(webBrowser).Width;

      newSize.Height = (int) (newSize.Height  * scalingFactor);
      newSize.Width = (int) (newSize.Width  * scalingFactor);
      // Setting the current size first means the preferred size changes in two steps whenever the
      // requested size differs from the current one.
      if(currentSize != newSize)
      {
        // to zero out the previous size
        ModulePreferredSize = currentSize;
      }
      ModulePreferredSize = newSize;
      
      if(centerToParent)
      {
        ShellSetCenterParent();
      }
      
      return ModulePreferredSize == newSize;
    }

    /// <summary>
    /// The three script callbacks map to dialog results: accepted gives OK, rejected gives Yes, and
    /// dismissed gives Ignore.
    /// </summary>
    void IWebExternal.DialogAccepted()
    {
      HandleDialogResult(DialogResult.OK);
    }

    void IWebExternal.DialogRejected()
    {
      HandleDialogResult(DialogResult.Yes);
    }

    void IWebExternal.DialogDismissed()
    {
      HandleDialogResult(DialogResult.Ignore);
    }

    /// <summary>
    /// Inside a modal form the result is handed to the form; with no form, or a form that is not
    /// modal, the module closes itself through CloseModule.
    /// </summary>
    void HandleDialogResult(DialogResult dialogResult)
    {
      if (webBrowser == null)
      {
        return;
      }

      Form form = webBrowser.FindForm();
      if (form != null && form.Modal)
      {
        // Tell the WinForms framework the result of the dialog, which it needs to
        // close the dialog normally.  A cleaner way to do this would be to have the
        // web module itself call the 'Accept()' or 'Reject()' methods, but the web page
        // doesn't have a reference to this object, only to its Window object which has no
        // support for this.
        form.DialogResult = dialogResult;
      }
      else
      {
        // If this is not a modal dialog, then the module is by itself, so close it.
        ((IWebExternal)this).CloseModule();
      }
    }
    #endregion
    #endregion

    #region Context menu helpers


    /// <summary>
    /// The list stored here is what ModuleBuildContextMenu and ContextMenuModule_OnClick use. The
    /// placement function is rebuilt from the filter setup before the menu opens at (x, y) in
    /// browser coordinates.
    /// </summary>
    private void ShowInstrumentContextMenu(List<InstrumentData> instruments, int x, int y, string menuFilterSetup, string listSeparator)
    {
      _selectedInstruments = instruments;
      _modulePlacementFunctionBuilder.BuildModulePlacementFunction(menuFilterSetup, listSeparator);

      this.ModuleContextMenuStrip.Show(webBrowser, new Point(x, y));
    }
    #endregion

    #region Module Linking

    /// <summary>
    /// Linked account changes apply only to modules that accept the Account parameter, and group
    /// accounts are ignored; otherwise account and client id are stored and the page reloads from
    /// Home.
    /// </summary>
    private void SelectAccount(Account account)
    {
      if(((uint)(ModuleItem.CompatibleParameters & CompatibleParameters.Account)) == 0)
      {
        return; // not supported
      }
      if(account.IsGroup)
      {
        return;
      }
      Parameters.Account = account.AccountId;
      Parameters.ClientId = account.ClientId;
      Home();
    }
    #endregion


    #region Context related events
    /// <summary>
    /// Launches the module chosen in the menu for the stored instruments, placed relative to this
    /// module.
    /// </summary>
    private void ContextMenuModule_OnClick(object sender, EventArgs e)
    {
        if (_selectedInstruments != null)
        {
            UIHelper.LaunchModule(sender as ToolStripMenuItem, _selectedInstruments, null, null, 0, ModuleStatistics, ModuleLaunchHelper.LocationOf(this));
        }
    } 	
	#endregion

    #region Native toolbar
    
    /// <summary>
    /// When the toolbar is in use, the chosen instrument becomes the single context menu instrument
    /// and the single alert subscription and replaces the parameter instruments, and the page then
    /// reloads from Home.
    /// </summary>
    private void instrumentSelector_InstrumentSelected(object sender, CancelEventArgs e)
    {
        ShellHideMessage();

        if (instrumentSelector.SelectedInstrumentData != null && IsNativeToolbarUsed)
        {
          _selectedInstruments = new List<InstrumentData> { instrumentSelector.SelectedInstrumentData };
          _tradeMakerAlerter.SetSingleSubscription(instrumentSelector.SelectedInstrumentData);
          SetParametesNewInstrument(instrumentSelector.SelectedInstrumentData, Parameters);
          Home();
        }
    }

    /// <summary>
    /// Shows the toolbar only when IsNativeToolbarUsed is true. The selector and the alerter must
    /// be created before a preset instrument from Parameters is applied, because that step
    /// subscribes through _tradeMakerAlerter.
    /// </summary>
    private void InitializeNativeToolbar()
    {
      panelToolBar.Visible = IsNativeToolbarUsed;
      if (IsNativeToolbarUsed)
      {
        InitializeInstrumentSelector();

        var instrumentData = ModuleParameterHelper.GetInstrument(Parameters, Parameters.CompatibleInstrumentsFilter);

        panelInstrument.Visible = Parameters.IsCompatibleParameter(CompatibleParameters.Instrument2);

        if (instrumentData.IsValid)
        {
          instrumentSelector.SetSelectedInstrumentData(instrumentData);
          _selectedInstruments = new List<InstrumentData> {instrumentSelector.SelectedInstrumentData};
          _tradeMakerAlerter.SetSingleSubscription(instrumentSelector.SelectedInstrumentData);
        }

        // Drag and drop is turned on only with the toolbar, so dropping an instrument works only
        // together with the selector.
        AllowDrop = true;
      }
    }

    /// <summary>
    /// The copy effect is allowed only when the toolbar is in use and the data holds instruments
    /// compatible with the module.
    /// </summary>
    private void WebPage_DragEnter(object sender, DragEventArgs e)
    {
      e.Effect = DragDropEffects.None;

      if(IsNativeToolbarUsed && UIHelper.HasInstruments(e.Data,ModuleItem.CompatibleInstruments))
      {
        e.Effect = DragDropEffects.Copy;
      }
    }

    /// <summary>
    /// Reads at most one compatible instrument from the dropped data and passes the first one to
    /// the selector.
    /// </summary>
    private void WebPage_DragDrop(object sender, DragEventArgs e)
    {
      InstrumentDataList instruments;
      if(IsNativeToolbarUsed && UIHelper.GetInstrumentsFromDataObject(e.Data,ModuleItem.CompatibleInstruments, InstrumentOptions.None, 1, out instruments) 
        && instruments.Count > 0)
      {
        instrumentSelector.InternalSetSelectedInstrumentData(instruments[0]);
      }
    }

    /// <summary>
    /// Creates the alerter that the selector and later selections share. The selector lists
    /// instrument types unless the parameter filter accepts account types, in which case it lists
    /// account types.
    /// </summary>
    private void InitializeInstrumentSelector()
    {
      _tradeMakerAlerter = new TradeMakerAlerter(Shell, ServiceProvider);

      instrumentSelector.Initialize(Shell, 
        _tradeMakerAlerter, 
        Shell.Instruments, 
        ModuleItem.CompatibleInstruments, ForexOptionStrategyTypes.None,
        ((Parameters.CompatibleParametersFilter & CompatibleParameters.AccountType) == 0)
          ? InstrumentDisplayMode.IncludeInstrumentTypes
          : InstrumentDisplayMode.IncludeAccountTypes);
    }

    /// <summary>
    /// Puts the chosen instrument into the parameters as the symbol and as the only entry of the
    /// instrument list.
    /// </summary>
    private static void SetParametesNewInstrument(InstrumentData instrumentData, ModuleParameters parameters)
    {
      parameters.Symbol = instrumentData.Symbol;
      parameters.Instruments.Clear();
      parameters.Instruments.Add(instrumentData);
    }

    #endregion
  }
}
