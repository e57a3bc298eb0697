// The client proxy of the alerts web service ("ManagementService", SOAP 1.1), in the shape of the
// framework's generated web-service proxies; its data types and part of its completion arguments are
// in Reference.cs and AddAlertDefinitionCompletedEventArgs.cs.
namespace Dalneza.FrontEnd.ClientStation.Services.PriceAlerter
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ManagementServiceSoap", Namespace="http://Dalneza.PriceAlerter.ManagementService/")]
    public partial class ManagementService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback PingOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetUserAlertDefinitionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAlertDefinitionByIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddAlertDefinitionOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateAlertDefinitionOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteAlertDefinitionBulkOperationCompleted;
        
        private System.Threading.SendOrPostCallback EnableAlertDefinitionOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetAlertDefinitionIsRecurringOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetUserSettingsOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateUserSettingsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetUserSettingsTMOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateUserSettingsTMOperationCompleted;
        
        /// <remarks/>
        public ManagementService(System.Uri url) {
            this.Url = url.ToString();
        }
        
        /// <remarks/>
        public event PingCompletedEventHandler PingCompleted;
        
        /// <remarks/>
        public event GetUserAlertDefinitionsCompletedEventHandler GetUserAlertDefinitionsCompleted;
        
        /// <remarks/>
        public event GetAlertDefinitionByIDCompletedEventHandler GetAlertDefinitionByIDCompleted;
        
        /// <remarks/>
        public event AddAlertDefinitionCompletedEventHandler AddAlertDefinitionCompleted;
        
        /// <remarks/>
        public event UpdateAlertDefinitionCompletedEventHandler UpdateAlertDefinitionCompleted;
        
        /// <remarks/>
        public event DeleteAlertDefinitionBulkCompletedEventHandler DeleteAlertDefinitionBulkCompleted;
        
        /// <remarks/>
        public event EnableAlertDefinitionCompletedEventHandler EnableAlertDefinitionCompleted;
        
        /// <remarks/>
        public event SetAlertDefinitionIsRecurringCompletedEventHandler SetAlertDefinitionIsRecurringCompleted;
        
        /// <remarks/>
        public event GetUserSettingsCompletedEventHandler GetUserSettingsCompleted;
        
        /// <remarks/>
        public event UpdateUserSettingsCompletedEventHandler UpdateUserSettingsCompleted;
        
        /// <remarks/>
        public event GetUserSettingsTMCompletedEventHandler GetUserSettingsTMCompleted;
        
        /// <remarks/>
        public event UpdateUserSettingsTMCompletedEventHandler UpdateUserSettingsTMCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://Dalneza.PriceAlerter.ManagementService/Ping", RequestNamespace="http://Dalneza.PriceAlerter.ManagementService/", ResponseNamespace="http://Dalneza.PriceAlerter.ManagementService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Ping(UserInfo userInfo) {
            object[] results = this.Invoke("Ping", new object[] {
                        userInfo});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void PingAsync(UserInfo userInfo, object userState) {
            if ((this.PingOperationCompleted == null)) {
                this.PingOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPingOperationCompleted);
            }
            this.InvokeAsync("Ping", new object[] {
                        userInfo}, this.PingOperationCompleted, userState);
        }
        
        private void OnPingOperationCompleted(object arg) {
            if ((this.PingCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PingCompleted(this, new PingCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://Dalneza.PriceAlerter.ManagementService/GetUserAlertDefinitions", RequestNamespace="http://Dalneza.PriceAlerter.ManagementService/", ResponseNamespace="http://Dalneza.PriceAlerter.ManagementService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AlertDefinition[] GetUserAlertDefinitions(UserInfo userInfo) {
            object[] results = this.Invoke("GetUserAlertDefinitions", new object[] {
                        userInfo});
            return ((AlertDefinition[])(results[0]));
        }
        
        /// <remarks/>
        public void GetUserAlertDefinitionsAsync(UserInfo userInfo, object userState) {
            if ((this.GetUserAlertDefinitionsOperationCompleted == null)) {
                this.GetUserAlertDefinitionsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetUserAlertDefinitionsOperationCompleted);
            }
            this.InvokeAsync("GetUserAlertDefinitions", new object[] {
                        userInfo}, this.GetUserAlertDefinitionsOperationCompleted, userState);
        }
        
        private void OnGetUserAlertDefinitionsOperationCompleted(object arg) {
            if ((this.GetUserAlertDefinitionsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetUserAlertDefinitionsCompleted(this, new GetUserAlertDefinitionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://Dalneza.PriceAlerter.ManagementService/GetAlertDefinitionByID", RequestNamespace="http://Dalneza.PriceAlerter.ManagementService/", ResponseNamespace="http://Dalneza.PriceAlerter.ManagementService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AlertDefinition GetAlertDefinitionByID(UserInfo userInfo, int alertDefinitionId) {
            object[] results = this.Invoke("GetAlertDefinitionByID", new object[] {
                        userInfo, alertDefinitionId});
            return ((AlertDefinition)(results[0]));
        }
        
        /// <remarks/>
        public void GetAlertDefinitionByIDAsync(UserInfo userInfo, int alertDefinitionId, object userState) {
            if ((this.GetAlertDefinitionByIDOperationCompleted == null)) {
                this.GetAlertDefinitionByIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAlertDefinitionByIDOperationCompleted);
            }
            this.InvokeAsync("GetAlertDefinitionByID", new object[] {
                        userInfo, alertDefinitionId}, this.GetAlertDefinitionByIDOperationCompleted, userState);
        }
        
        private void OnGetAlertDefinitionByIDOperationCompleted(object arg) {
            if ((this.GetAlertDefinitionByIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAlertDefinitionByIDCompleted(this, new GetAlertDefinitionByIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://Dalneza.PriceAlerter.ManagementService/AddAlertDefinition", RequestNamespace="http://Dalneza.PriceAlerter.ManagementService/", ResponseNamespace="http://Dalneza.PriceAlerter.ManagementService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AddAlertDefinition(UserInfo userInfo, AlertDefinition alertDefinition) {
            object[] results = this.Invoke("AddAlertDefinition", new object[] {
                        userInfo, alertDefinition});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void AddAlertDefinitionAsync(UserInfo userInfo, AlertDefinition alertDefinition, object userState) {
            if ((this.AddAlertDefinitionOperationCompleted == null)) {
                this.AddAlertDefinitionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddAlertDefinitionOperationCompleted);
            }
            this.InvokeAsync("AddAlertDefinition", new object[] {
                        userInfo, alertDefinition}, this.AddAlertDefinitionOperationCompleted, userState);
        }
        
        private void OnAddAlertDefinitionOperationCompleted(object arg) {
            if ((this.AddAlertDefinitionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddAlertDefinitionCompleted(this, new AddAlertDefinitionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://Dalneza.PriceAlerter.ManagementService/UpdateAlertDefinition", RequestNamespace="http://Dalneza.PriceAlerter.ManagementService/", ResponseNamespace="http://Dalneza.PriceAlerter.ManagementService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int UpdateAlertDefinition(UserInfo userInfo, AlertDefinition alertDefinition) {
            object[] results = this.Invoke("UpdateAlertDefinition", new object[] {
                        userInfo, alertDefinition});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void UpdateAlertDefinitionAsync(UserInfo userInfo, AlertDefinition alertDefinition, object userState) {
            if ((this.UpdateAlertDefinitionOperationCompleted == null)) {
                this.UpdateAlertDefinitionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateAlertDefinitionOperationCompleted);
            }
            this.InvokeAsync("UpdateAlertDefinition", new object[] {
                        userInfo, alertDefinition}, this.UpdateAlertDefinitionOperationCompleted, userState);
        }
        
        private void OnUpdateAlertDefinitionOperationCompleted(object arg) {
            if ((this.UpdateAlertDefinitionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateAlertDefinitionCompleted(this, new UpdateAlertDefinitionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://Dalneza.PriceAlerter.ManagementService/DeleteAlertDefinitionBulk", RequestNamespace="http://Dalneza.PriceAlerter.ManagementService/", ResponseNamespace="http://Dalneza.PriceAlerter.ManagementService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int DeleteAlertDefinitionBulk(UserInfo userInfo, string alertDefinitionIds) {
            object[] results = this.Invoke("DeleteAlertDefinitionBulk", new object[] {
                        userInfo, alertDefinitionIds});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void DeleteAlertDefinitionBulkAsync(UserInfo userInfo, string alertDefinitionIds, object userState) {
            if ((this.DeleteAlertDefinitionBulkOperationCompleted == null)) {
                this.DeleteAlertDefinitionBulkOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteAlertDefinitionBulkOperationCompleted);
            }
            this.InvokeAsync("DeleteAlertDefinitionBulk", new object[] {
                        userInfo, alertDefinitionIds}, this.DeleteAlertDefinitionBulkOperationCompleted, userState);
        }
        
        private void OnDeleteAlertDefinitionBulkOperationCompleted(object arg) {
            if ((this.DeleteAlertDefinitionBulkCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteAlertDefinitionBulkCompleted(this, new DeleteAlertDefinitionBulkCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://Dalneza.PriceAlerter.ManagementService/EnableAlertDefinition", RequestNamespace="http://Dalneza.PriceAlerter.ManagementService/", ResponseNamespace="http://Dalneza.PriceAlerter.ManagementService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int EnableAlertDefinition(UserInfo userInfo, int alertDefinitionId, bool enabled) {
            object[] results = this.Invoke("EnableAlertDefinition", new object[] {
                        userInfo, alertDefinitionId, enabled});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void EnableAlertDefinitionAsync(UserInfo userInfo, int alertDefinitionId, bool enabled, object userState) {
            if ((this.EnableAlertDefinitionOperationCompleted == null)) {
                this.EnableAlertDefinitionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnEnableAlertDefinitionOperationCompleted);
            }
            this.InvokeAsync("EnableAlertDefinition", new object[] {
                        userInfo, alertDefinitionId, enabled}, this.EnableAlertDefinitionOperationCompleted, userState);
        }
        
        private void OnEnableAlertDefinitionOperationCompleted(object arg) {
            if ((this.EnableAlertDefinitionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.EnableAlertDefinitionCompleted(this, new EnableAlertDefinitionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://Dalneza.PriceAlerter.ManagementService/SetAlertDefinitionIsRecurring", RequestNamespace="http://Dalneza.PriceAlerter.ManagementService/", ResponseNamespace="http://Dalneza.PriceAlerter.ManagementService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int SetAlertDefinitionIsRecurring(UserInfo userInfo, int alertDefinitionId, bool isRecurring) {
            object[] results = this.Invoke("SetAlertDefinitionIsRecurring", new object[] {
                        userInfo, alertDefinitionId, isRecurring});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void SetAlertDefinitionIsRecurringAsync(UserInfo userInfo, int alertDefinitionId, bool isRecurring, object userState) {
            if ((this.SetAlertDefinitionIsRecurringOperationCompleted == null)) {
                this.SetAlertDefinitionIsRecurringOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetAlertDefinitionIsRecurringOperationCompleted);
            }
            this.InvokeAsync("SetAlertDefinitionIsRecurring", new object[] {
                        userInfo, alertDefinitionId, isRecurring}, this.SetAlertDefinitionIsRecurringOperationCompleted, userState);
        }
        
        private void OnSetAlertDefinitionIsRecurringOperationCompleted(object arg) {
            if ((this.SetAlertDefinitionIsRecurringCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetAlertDefinitionIsRecurringCompleted(this, new SetAlertDefinitionIsRecurringCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://Dalneza.PriceAlerter.ManagementService/GetUserSettings", RequestNamespace="http://Dalneza.PriceAlerter.ManagementService/", ResponseNamespace="http://Dalneza.PriceAlerter.ManagementService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public UserSettings GetUserSettings(UserInfo userInfo) {
            object[] results = this.Invoke("GetUserSettings", new object[] {
                        userInfo});
            return ((UserSettings)(results[0]));
        }
        
        /// <remarks/>
        public void GetUserSettingsAsync(UserInfo userInfo, object userState) {
            if ((this.GetUserSettingsOperationCompleted == null)) {
                this.GetUserSettingsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetUserSettingsOperationCompleted);
            }
            this.InvokeAsync("GetUserSettings", new object[] {
                        userInfo}, this.GetUserSettingsOperationCompleted, userState);
        }
        
        private void OnGetUserSettingsOperationCompleted(object arg) {
            if ((this.GetUserSettingsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetUserSettingsCompleted(this, new GetUserSettingsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://Dalneza.PriceAlerter.ManagementService/UpdateUserSettings", RequestNamespace="http://Dalneza.PriceAlerter.ManagementService/", ResponseNamespace="http://Dalneza.PriceAlerter.ManagementService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int UpdateUserSettings(UserInfo userInfo, UserSettings userSettings) {
            object[] results = this.Invoke("UpdateUserSettings", new object[] {
                        userInfo, userSettings});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void UpdateUserSettingsAsync(UserInfo userInfo, UserSettings userSettings, object userState) {
            if ((this.UpdateUserSettingsOperationCompleted == null)) {
                this.UpdateUserSettingsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateUserSettingsOperationCompleted);
            }
            this.InvokeAsync("UpdateUserSettings", new object[] {
                        userInfo, userSettings}, this.UpdateUserSettingsOperationCompleted, userState);
        }
        
        private void OnUpdateUserSettingsOperationCompleted(object arg) {
            if ((this.UpdateUserSettingsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateUserSettingsCompleted(this, new UpdateUserSettingsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://Dalneza.PriceAlerter.ManagementService/GetUserSettingsTM", RequestNamespace="http://Dalneza.PriceAlerter.ManagementService/", ResponseNamespace="http://Dalneza.PriceAlerter.ManagementService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public UserSettingsTM GetUserSettingsTM(UserInfo userInfo) {
            object[] results = this.Invoke("GetUserSettingsTM", new object[] {
                        userInfo});
            return ((UserSettingsTM)(results[0]));
        }
        
        /// <remarks/>
        public void GetUserSettingsTMAsync(UserInfo userInfo, object userState) {
            if ((this.GetUserSettingsTMOperationCompleted == null)) {
                this.GetUserSettingsTMOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetUserSettingsTMOperationCompleted);
            }
            this.InvokeAsync("GetUserSettingsTM", new object[] {
                        userInfo}, this.GetUserSettingsTMOperationCompleted, userState);
        }
        
        private void OnGetUserSettingsTMOperationCompleted(object arg) {
            if ((this.GetUserSettingsTMCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetUserSettingsTMCompleted(this, new GetUserSettingsTMCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://Dalneza.PriceAlerter.ManagementService/UpdateUserSettingsTM", RequestNamespace="http://Dalneza.PriceAlerter.ManagementService/", ResponseNamespace="http://Dalneza.PriceAlerter.ManagementService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int UpdateUserSettingsTM(UserInfo userInfo, UserSettingsTM userSettings) {
            object[] results = this.Invoke("UpdateUserSettingsTM", new object[] {
                        userInfo, userSettings});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void UpdateUserSettingsTMAsync(UserInfo userInfo, UserSettingsTM userSettings, object userState) {
            if ((this.UpdateUserSettingsTMOperationCompleted == null)) {
                this.UpdateUserSettingsTMOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateUserSettingsTMOperationCompleted);
            }
            this.InvokeAsync("UpdateUserSettingsTM", new object[] {
                        userInfo, userSettings}, this.UpdateUserSettingsTMOperationCompleted, userState);
        }
        
        private void OnUpdateUserSettingsTMOperationCompleted(object arg) {
            if ((this.UpdateUserSettingsTMCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateUserSettingsTMCompleted(this, new UpdateUserSettingsTMCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class EnableAlertDefinitionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal EnableAlertDefinitionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((int)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetAlertDefinitionByIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetAlertDefinitionByIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public AlertDefinition Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((AlertDefinition)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetUserSettingsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetUserSettingsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public UserSettings Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((UserSettings)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetUserSettingsTMCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetUserSettingsTMCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public UserSettingsTM Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((UserSettingsTM)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SetAlertDefinitionIsRecurringCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal SetAlertDefinitionIsRecurringCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((int)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class UpdateUserSettingsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal UpdateUserSettingsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((int)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class UpdateUserSettingsTMCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal UpdateUserSettingsTMCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((int)(this.results[0]));
            }
        }
    }
}
