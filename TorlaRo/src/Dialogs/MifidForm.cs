/*
 * Shows a dialog that renders an HTML risk warning in a browser panel. The HTML comes from a
 * localized resource template whose ${...} tokens are filled with a product area list, an optional
 * button that opens a client profile module, and up to three tables that group product areas by
 * appropriateness test result. OnLoad queues DisplayMessages, which passes the output of
 * BuildHtmlText to ShowHtml. Closing the form with any result other than Abort calls Confirm,
 * which logs an acknowledgement through the connection. The raw and localized product area lists
 * are read by the same index in Confirm, and the dictionary is keyed by localized names.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Enums;
using Dalneza.Mits2.Communication.Helpers;
using ResourceShell = Dalneza.FrontEnd.ClientStation.Resources.Shell;


#endregion

namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
    #region MifidForm

    /// <summary>
    /// Relies on the base form for ShowHtml, UIHandler, DocumentDisplayed and the webBrowser and
    /// panelBrowser controls.
    /// </summary>
    public class MifidForm : HtmlBaseForm
    {
        /// <summary>
        /// Display names of the product areas. They are the keys looked up in
        /// _clientProductAreaList and the order in which table rows are written.
        /// </summary>
        private readonly System.Collections.Generic.IList<string> _localizedproductAreas;
        /// <summary>
        /// Keyed by localized product area name. The constructor does not null-check it, but
        /// BuildHtmlText enumerates it and BuildTable and Confirm look values up in it, so it must
        /// be non-null before the HTML is built.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, ClientProductAreaInfo> _clientProductAreaList;
        /// <summary>
        /// When false, Confirm acknowledges every product area without consulting the dictionary.
        /// </summary>
        private readonly bool _hasAppropriatenessTest;
        private readonly IConnection _connection;
        private readonly IShell _shell;
        /// <summary>
        /// {0} is the onclick script and {1} the button label. The script sits inside a
        /// double-quoted attribute, which is why the javascripting text uses only single quotes.
        /// </summary>
        private const String ClientProfileButton = "<a class=\"gradientbtn\" onclick=\"{0}\">{1}</a>";
        private IContainer components;
        private Button buttonClose;

        public bool ExternallyClosed { get; set; }

        /// <summary>
        /// Chains to the protected constructor so the designer controls exist before the fields are
        /// assigned. Only connection and the two lists are null-checked; shell and the dictionary
        /// are stored as given.
        /// </summary>
        public MifidForm(
            IConnection connection,
            IList<string> productAreas,
            IList<string> localizedProductAreas,
            Dictionary<string, ClientProductAreaInfo> clientProductAreaList,
            IShell shell,
            bool hasAppropriatenessTest
            )
            : this()
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            if (productAreas == null)
            {
                throw new ArgumentNullException("productAreas");
            }

            if (localizedProductAreas == null)
            {
                throw new ArgumentNullException("localizedProductAreas");
            }

            this._connection = connection;
            this._productAreas = productAreas;
            this._localizedproductAreas = localizedProductAreas;
            this._clientProductAreaList = clientProductAreaList;

            this._shell = shell;
            this._hasAppropriatenessTest = hasAppropriatenessTest;

            // The UI handler is given both the shell and this form, so the hosted page can reach
            // the host through them.
            this.UIHandler = new DocHostUIHandlerPlus(this._shell, this);
        }


        /// <summary>
        /// {0} icon file path, {1} localized product area name, {2} classification text, {3} the
        /// appropriate or not-appropriate label passed to BuildTable.
        /// </summary>
        private String tableRowTag = "<tr class=\"appropriateness-row\"><td><img class=\"appropriateness-row\" src=\"{0}\"/> {1}</td><td>{2}</td><td>{3}</td></tr>";
        /// <summary>
        /// Script for the client profile button. If the host object exposes isClientStation2, it
        /// checks that the module named by $Modulename is present, launches it with a flow argument
        /// and closes the current module; otherwise it raises an alert. $Modulename is substituted
        /// in BuildHtmlText.
        /// </summary>
        private string javascripting = @"if (typeof (external) != 'undefined' && typeof (external) != 'unknown' && external && typeof (external.isClientStation2) != 'undefined') {" +
                                                                              "var moduleName;" +
                                                                              "moduleName = '$Modulename';" +
                                                                              "if (external.isModulePresent(moduleName)) {" +
	                                                                          "    external.launchModule(moduleName, 'flow=csv2', true);" +
	                                                                          "    external.closeModule();" +
                                                                              "}" +
                                                                              "else {" +
	                                                                          "    alert('Module is NOT present!');" +
                                                                              "}" +
                                                                              "}" +
                                                                              "else {" +
                                                                              "    alert('external is undefined or unknown');" +
                                                                              "}";

        #region .Ctor

        /// <summary>
        /// Used by the designer and by the public constructor; it leaves the data fields unset.
        /// </summary>
        protected MifidForm() : base()
        {
            this.InitializeComponent();

            // Because selecting a new language in the Settings dialog doesn't fire the 
            // CurrentCultureChanged event, or give any other notification about culture
            // changes, we need to update our AutoScaleDimensions manually, and remember
            // to do this in all our dialogs. Without it, text can be cut off in some
            // languages.
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region On Load

        /// <summary>
        /// In design mode the form is built through the parameterless constructor, so the fields
        /// are null and no HTML is built. BeginInvoke defers building until the load handling has
        /// returned.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!this.DesignMode)
            {
                this.Icon = ClientStation.Resources.GetApplicationIcon();
                this.BeginInvoke(new MethodInvoker(DisplayMessages));
            }
        }

        #endregion

        protected void DisplayMessages()
        {
            String html = BuildHtmlText();
            ShowHtml(html);
        }

        /// <summary>
        /// Fills the template in this order: the product area list, the client profile button, then
        /// the NotTaken, NotPassed and Passed tables with their CSS class tokens, and finally the
        /// info class token. Each table section reuses riskWarningBuilder and hasRiskWarnings after
        /// the list has been substituted.
        /// </summary>
        protected String BuildHtmlText()
        {
            #region riskwarning

            bool hasRiskWarnings = false;
            StringBuilder riskWarningBuilder = new StringBuilder();
            // The list is opened only when raw areas exist, but its items come from the localized
            // list, and empty names are skipped. For example, localized ["Shares", ""] gives one
            // item, while ["", ""] gives an empty list followed by the "- - -" placeholder.
            if (_productAreas.Count > 0)
            {
                riskWarningBuilder.Append("<ul class=\"");
                riskWarningBuilder.Append("riskwarning-list");
                riskWarningBuilder.Append("\">");

                foreach (String localizedProductArea in _localizedproductAreas)
                {
                    if (localizedProductArea.Length > 0)
                    {
                        hasRiskWarnings = true;
                        riskWarningBuilder.Append("<li class=\"");
                        riskWarningBuilder.Append("riskwarning-list-item");
                        riskWarningBuilder.Append("\">");
                        // The literal marker is matched case-insensitively and shown as the
                        // localized unknown-area string.
                        if (localizedProductArea.Equals("<Unknown>", StringComparison.InvariantCultureIgnoreCase))
                        {
                            riskWarningBuilder.Append(ClientStation.Strings.MiFidUnknownProductArea);
                        }
                        else
                        {
                            riskWarningBuilder.Append(localizedProductArea);
                        }
                        riskWarningBuilder.Append("</li>");
                    }
                }
                riskWarningBuilder.Append("</ul>");
            }
            if (!hasRiskWarnings)
            {
                riskWarningBuilder.Append("- - -");
            }

            #endregion

            #region appropriateness
            // appropriateness html
            string combinedTags = ClientStation.Resources.GetString("Mifid_Risk_Warning");
            string riskWarningText =  combinedTags.Replace("${MiFIDProductAreas}", riskWarningBuilder.ToString());

            // strings to replace tokens with
            var client = _shell.GetModule("Client.ClientProfile.Status");
            string mifidLink = string.Empty;

            // When the module is not found, the button token is replaced with an empty string, so
            // no button is rendered.
            if ( client != null )
            {
                mifidLink = javascripting.Replace("$Modulename","Client.ClientProfile.Status");
                mifidLink = String.Format(ClientProfileButton, mifidLink, client.DisplayName);
            }


            riskWarningText = riskWarningText.Replace("${ClientProfileButton}", mifidLink);

            // remove some sections according to report 
            bool clientProfileExists = false;
            bool noAppropriatenessTest = false;
            bool hasAppropriatenessTestEntry = false;

            // Only Normal areas set the NotTaken and NotPassed flags. A Passed Normal area or any
            // Bespoke area sets hasAppropriatenessTestEntry. For example, a dictionary holding a
            // single Bespoke entry turns on only the Passed section and the info section.
            foreach (KeyValuePair<string, ClientProductAreaInfo> clientProductInfo in this._clientProductAreaList)
            {
                if (clientProductInfo.Value.Classification == ProductClassification.Normal)
                {
                    noAppropriatenessTest = noAppropriatenessTest || clientProductInfo.Value.AppropriatenessTestPassed ==
                        ProductAppropriatenessTestPassed.NotTaken;
                    clientProfileExists = clientProfileExists || clientProductInfo.Value.AppropriatenessTestPassed ==
                        ProductAppropriatenessTestPassed.NotPassed;

                    hasAppropriatenessTestEntry = hasAppropriatenessTestEntry || clientProductInfo.Value.AppropriatenessTestPassed ==
                    ProductAppropriatenessTestPassed.Passed;
                }

                hasAppropriatenessTestEntry = hasAppropriatenessTestEntry ||
                    clientProductInfo.Value.Classification == ProductClassification.Bespoke;
            }


            // Each section follows the same pattern. When its flag is false, only the class token
            // is replaced, with the collapse class, and the content token is left in the text.
            // When the flag is true but no row matches, the content becomes "- - -" and the class
            // still collapses.
            if (noAppropriatenessTest)
            {
                string localizedProductName = "";
                // generate
                hasRiskWarnings = false;
                 riskWarningBuilder = new StringBuilder();
                if (_productAreas.Count > 0)
                {
                    // The filter matches the flag condition above, so rows appear only for areas
                    // whose localized name is also in _localizedproductAreas.
                    BuildTable(ref hasRiskWarnings, ref riskWarningBuilder, o => o.AppropriatenessTestPassed == ProductAppropriatenessTestPassed.NotTaken 
                        && o.Classification == ProductClassification.Normal,
                        ResourceShell.Strings.NotAppropriate);

                }
                if (!hasRiskWarnings)
                {
                    riskWarningBuilder.Append("- - -");
                    riskWarningText = riskWarningText.Replace("${NotTakenClass}", "appropriateness-tag-collapse");
                }
                else
                {
                    riskWarningText = riskWarningText.Replace("${NotTakenClass}", "appropriateness-tag");
                }

                localizedProductName = riskWarningBuilder.ToString();
                riskWarningText = riskWarningText.Replace("${AppropriatenessNotTaken}", localizedProductName);
            }
            else
            {
                riskWarningText = riskWarningText.Replace("${NotTakenClass}", "appropriateness-tag-collapse");
            }

            // Set when at least one Normal area has NotPassed.
            if (clientProfileExists)
            {
                string localizedProductName = "";
                // generate
                hasRiskWarnings = false;
                riskWarningBuilder = new StringBuilder();
                if (_productAreas.Count > 0)
                {
                    BuildTable(ref hasRiskWarnings, ref riskWarningBuilder, o => o.AppropriatenessTestPassed == ProductAppropriatenessTestPassed.NotPassed 
                    && o.Classification == ProductClassification.Normal,
                        ResourceShell.Strings.NotAppropriate);

                }

                if (!hasRiskWarnings)
                {
                    riskWarningBuilder.Append("- - -");
                    riskWarningText = riskWarningText.Replace("${NotPassedClass}", "appropriateness-tag-collapse");
                }
                else
                {
                    riskWarningText = riskWarningText.Replace("${NotPassedClass}", "appropriateness-tag");
                }

                localizedProductName = riskWarningBuilder.ToString();
                riskWarningText = riskWarningText.Replace("${AppropriatenessNotPassed}", localizedProductName);
            }
            else
            {
                riskWarningText = riskWarningText.Replace("${NotPassedClass}", "appropriateness-tag-collapse");
            }

            if (hasAppropriatenessTestEntry)
            {
                string localizedProductName = "";
                // generate
                hasRiskWarnings = false;
                riskWarningBuilder = new StringBuilder();
                if (_productAreas.Count > 0)
                {
                    // This filter uses OR, so it admits Passed areas and every non-Normal
                    // classification, which is wider than the Bespoke check that set the flag.
                    BuildTable(ref hasRiskWarnings, ref riskWarningBuilder, o => o.AppropriatenessTestPassed == ProductAppropriatenessTestPassed.Passed 
                        || o.Classification != ProductClassification.Normal,
                        ResourceShell.Strings.Appropriate);

                }

                if (!hasRiskWarnings)
                {
                    riskWarningBuilder.Append("- - -");
                    riskWarningText = riskWarningText.Replace("${PassedClass}", "appropriateness-tag-collapse");
                }
                else
                {
                    riskWarningText = riskWarningText.Replace("${PassedClass}", "appropriateness-tag");
                }

                localizedProductName = riskWarningBuilder.ToString();
                riskWarningText = riskWarningText.Replace("${AppropriatenessPassed}", localizedProductName);
            }
            else
            {
                riskWarningText = riskWarningText.Replace("${PassedClass}", "appropriateness-tag-collapse");
            }

            // The info section is shown for NotPassed or Passed/Bespoke entries; NotTaken entries
            // alone leave it collapsed.
            if (clientProfileExists || hasAppropriatenessTestEntry)
            {
                riskWarningText = riskWarningText.Replace("${InfoClass}", "appropriateness-tag");
            }
            else
            {
                riskWarningText = riskWarningText.Replace("${InfoClass}", "appropriateness-tag-collapse");
            }
            #endregion

            return riskWarningText;
        }

        /// <summary>
        /// Walks the localized names in order and skips empty ones and names missing from the
        /// dictionary. It appends a row for each entry the predicate accepts and sets areaAdded,
        /// but never clears it; callers reset it themselves. Callers use the ref flag, not the
        /// return value.
        /// </summary>
        private bool BuildTable(ref bool areaAdded, ref StringBuilder builder, Predicate<ClientProductAreaInfo> match, string appText)
        {
            foreach (string productAreaName in _localizedproductAreas)
            {
                if (productAreaName.Length > 0)
                {
                    ClientProductAreaInfo clientProductArea = null;
                    if (_clientProductAreaList.TryGetValue(productAreaName, out clientProductArea))
                    {

                        if (match(clientProductArea))
                        {
                            {
                                areaAdded = true;
                                String iconPath;
                                // The subtype mask is mapped once and used for both icon lookups.
                                var subType = SubTypeHelper.MapToInstrumentSubTypes(clientProductArea.InstrumentSubTypeMask);
                                int iconInfoInstrument = UIHelper.GetInstrumentIconId(clientProductArea.InstrumentMask,
                                    subType,
                                    ContractIconType.Icon);

                                int preferredIconId = UIHelper.GetInstrumentIconId(InstrumentData.GetPreferredInstrumentType(clientProductArea.InstrumentMask), 
                                    subType,
                                    ContractIconType.Icon);

                                // If the icon for the whole instrument mask differs from the icon
                                // for its preferred instrument type, the area's category icon is
                                // shown instead.
                                if (iconInfoInstrument != preferredIconId)
                                {
                                    var category = InstrumentData.GetInstrumentCategory(clientProductArea.InstrumentMask);
                                    iconInfoInstrument = UIHelper.GetCategoryIconId(category);
                                }

                                // The icon resource is written out, and the returned path becomes
                                // the img src in the row.
                                iconPath = UIHelper.WriteResourceIconToFile(iconInfoInstrument);
                                builder.AppendFormat(tableRowTag, iconPath, clientProductArea.LocalizedProductAreaName,
                                    clientProductArea.Classification.GetString(),
                                    appText);
                            }
                        }

                    }
                }
            }

            return areaAdded;

        }
        /// <summary>
        /// Returns true whenever no exception occurs, including when nothing is logged because the
        /// document is not displayed or there are no areas. Critical exceptions are rethrown; other
        /// exceptions are logged as a warning and false is returned.
        /// </summary>
        protected bool Confirm()
        {
            bool success = false;
            try
            {
                if (DocumentDisplayed && this._connection != null && this._productAreas.Count > 0)
                {
                    StringBuilder acknowledgedProductAreas = new StringBuilder("");

                    // Reads _localizedproductAreas at the same index as _productAreas, so the
                    // localized list must be at least as long. With the test enabled, areas that
                    // are non-Normal or Passed are left out. For example, with ["FX", "Bonds"]
                    // where FX passed, the log text is "Bonds". Areas missing from the dictionary
                    // are always included.
                    for (int count = 0; count < _productAreas.Count; count++)
                    {
                        string productArea = _productAreas[count];
                        if (_hasAppropriatenessTest)
                        {
                            ClientProductAreaInfo clientProductArea = null;
                            if (_clientProductAreaList.TryGetValue(_localizedproductAreas[count],
                                out clientProductArea))
                            {
                                if (clientProductArea.Classification != ProductClassification.Normal ||
                                    clientProductArea.AppropriatenessTestPassed == ProductAppropriatenessTestPassed.Passed)
                                {
                                    continue;
                                }
                            }
                        }

                        if (acknowledgedProductAreas.Length > 0)
                        {
                            acknowledgedProductAreas.Append(", ");
                        }

                        acknowledgedProductAreas.Append(productArea);
                    }
                    string acknowledgedProductAreasStr = acknowledgedProductAreas.ToString();
                    // Logged even when every area was skipped, in which case the list text is
                    // empty.
                    this._connection.LogClientMessageResponse(ClientMessageType.MiFidRiskWarning,
                        ClientMessageAction.Acknowledgement, 0, acknowledgedProductAreasStr);

                    ClientStation.Log.Debug("MiFID risk warning seen for product areas: " +
                                             acknowledgedProductAreasStr);

                    // Sets the result to OK after a successful log, so closing proceeds as
                    // accepted.
                    DialogResult = System.Windows.Forms.DialogResult.OK;
                }
                success = true;
            }
            catch (Exception ex)
            {
                if (Util.IsCriticalException(ex))
                {
                    throw;
                }
                ClientStation.Log.Warn("MifidForm.Confirm - Risk warning acknowledge failed.", ex);
            }

            return success;
        }

        /// <summary>
        /// Prints the rendered HTML through the browser's own print dialog.
        /// </summary>
        private void buttonPrint_Click(object sender, EventArgs e)
        {
            this.webBrowser.ShowPrintDialog();
        }

        /// <summary>
        /// The designer also gives this button DialogResult OK and makes it both the accept and the
        /// cancel button, so Enter and Escape take this path as well.
        /// </summary>
        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        /// <summary>
        /// With Abort, any cancellation set by the base class or by handlers is reversed and
        /// nothing is acknowledged. Any other result runs Confirm, whose return value is ignored,
        /// so a failed log does not stop the close.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            if (this.DialogResult == System.Windows.Forms.DialogResult.Abort)
            {
                e.Cancel = false;
            }
            else
            {
                Confirm();
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MifidForm));
            this.buttonClose = new System.Windows.Forms.Button();
            this.buttonPrint = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // panelBrowser
            // 
            resources.ApplyResources(this.panelBrowser, "panelBrowser");
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // Print
            // 
            resources.ApplyResources(this.buttonPrint, "buttonPrint");
            this.buttonPrint.Name = "buttonPrint";
            this.buttonPrint.UseVisualStyleBackColor = true;
            this.buttonPrint.Click += new System.EventHandler(this.buttonPrint_Click);
            // 
            // MifidForm
            // 
            this.AcceptButton = this.buttonClose;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.CancelButton = this.buttonClose;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.buttonPrint);
            this.Controls.Add(this.buttonClose);
            this.Name = "MifidForm";
            this.Controls.SetChildIndex(this.buttonClose, 0);
            this.Controls.SetChildIndex(this.buttonPrint, 0);
            this.Controls.SetChildIndex(this.panelBrowser, 0);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Raw product area names, assigned only in the constructor. They are the names written to
        /// the acknowledgement log, and their count decides whether the list and tables are built
        /// at all.
        /// </summary>
        private IList<string> _productAreas;
        private Button buttonPrint;

        #endregion

    }

    #endregion
}
