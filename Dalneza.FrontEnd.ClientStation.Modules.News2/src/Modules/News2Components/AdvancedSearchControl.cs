/*
 * Edits, saves and reloads named news searches. The text box, date pickers, live check box and
 * picker dialogs write straight into a working News2Query, while a clone and name of the last
 * loaded query form the baseline that decides whether there are unsaved changes. Saved queries are
 * kept in the AdvancedSearchComboBox, and loading, saving or deleting them runs through
 * SetCurrentQuery, SaveCurrentQuery and the combo's OverwriteQuery and RemoveCurrentQuery with
 * _currentlyUpdatingQuery set. Sector, subject, region and source filters come from INewsManager
 * trees and are stored as space-separated, backslash-joined code paths reduced by
 * BuildQueryString; instruments are stored as persist data. After each edit UpdateButtons
 * recomputes the buttons, revalidates instruments and raises UnsavedChangesChanged.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.News2Components
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using System.Text;
  using System.Windows.Forms;

  using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection;
  using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces;
  using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces.Items;
  using Dalneza.FrontEnd.ClientStation.Modules.Components.Events;
  using Dalneza.FrontEnd.ClientStation.Modules.News2Components.Events;
  using Dalneza.Mits2.Communication.Clients;
  using News.Common;

  [OwnerModule(typeof(AdvancedSearchControl))]
  public class AdvancedSearchControl : SettingsControl
  {
    /// <summary>
    /// Joins ancestor and child codes into one path. The literal is a single backslash, so a child
    /// A1 under A gets the code A\A1.
    /// </summary>
    internal const string UniqueCodeSeparator = "\\";
    /// <summary>
    /// Puts enabled items before disabled ones, because b is compared to a and true sorts above
    /// false, then orders by text ordinally. It is applied only to the top-level Sources nodes.
    /// </summary>
    private static readonly Comparison<IMultiSelectionStringTreeItem> EnabledAndNameComparison = (a, b) =>
      {
        int enabled = b.Enabled.CompareTo(a.Enabled);
        if (enabled != 0)
        {
          return enabled;
        }

        return string.CompareOrdinal(a.Text, b.Text);
      };

    /// <summary>
    /// Set while the control itself changes the combo box or the working query, so
    /// savedQueries_SelectedIndexChanged does not ask about unsaved changes for a change the user
    /// did not make. Each place that sets it resets it in a finally block.
    /// </summary>
    private bool _currentlyUpdatingQuery;

    /// <summary>
    /// Assigned in InitializeState. The filter dialogs and UpdateQueryPanel read their category
    /// trees from it.
    /// </summary>
    private INewsManager _newsManager;

    /// <summary>
    /// Baseline clone of the query as last loaded by name. IsQueryModified compares the working
    /// query against it with Equals.
    /// </summary>
    private News2Query _lastSavedQuery = new News2Query();

    /// <summary>
    /// Working query that the control event handlers change in place. GetCurrentQuery hands out
    /// this same instance, not a copy.
    /// </summary>
    private News2Query _currentQuery = new News2Query();
    /// <summary>
    /// Name the baseline was loaded under. It is compared with the combo text to detect a rename,
    /// and passed to OverwriteQuery as the entry to overwrite.
    /// </summary>
    private string _lastSavedQueryName = string.Empty;

    /// <summary>
    /// Name the user last typed into the combo (set by TextUpdate), or the name last loaded. The
    /// selection-change prompt saves under it, and restores it into the combo on Cancel.
    /// </summary>
    private string _unsavedQueryName = string.Empty;

    [Obsolete("This field is not supported.")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage(
      "Microsoft.StyleCop.CSharp.MaintainabilityRules",
      "SA1401:FieldsMustBePrivate",
      Justification = "Legacy use if this field and setting it via reflection prohibits the protected fields to be private")]
    public static IPersistedDataGetter PersistedData;

    private IContainer components;
    private AdvancedSearchComboBox queryComboBox;
    private Button btnNew;
    private Button btnSave;
    private Button btnDelete;
    private TextBox txtTerms;
    private Label lblTerms;
    private Label lblRegions;
    private DateTimePicker dateFrom;
    private DateTimePicker dateTo;
    private CheckBox checkBoxLive;
    private Label lblFrom;
    private Label lblSectors;
    private Label lblSubjects;
    private Label lblInstruments;
    private Label lblSubscriptions;
    private Label lbl1week;
    private Label lbl1month;
    private Label lbl3months;
    private Button btnInstruments;
    private Button btnSectors;
    private Label lblSelectedSectors;
    private Button btnSubjects;
    private Label lblSelectedSubjects;
    private Label lblSelectedRegions;
    private Button btnRegions;
    private Label lblSelectedSources;
    private Button btnSources;
    private Label lblSelectedInstruments;
    private LinkLabel lblSubscribe;
    private Dalneza.FrontEnd.ClientStation.Controls.HeaderLabel headerLabel2;
    private Dalneza.FrontEnd.ClientStation.Controls.HeaderLabel lblPeriod;
    private Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider validationProviderInstruments;

    /// <summary>
    /// Event that is fired each time the subscribe link is pressed.
    /// </summary>
    public event EventHandler<SubscribeLinkClickedEventArgs> SubscribeLinkClicked;

    /// <summary>
    ///  Event that is fired each the unsaved changes state changes for this control
    /// </summary>
    public event EventHandler<UnsavedChangesChangedEventArgs> UnsavedChangesChanged;

    /// <summary>
    ///  Event that is fired after instruments validation
    /// </summary>
    public event EventHandler<InstrumentsValidatedEventArgs> InstrumentsValidated;

    /// <summary>
    /// Fires the subscribe link clicked event.
    /// </summary>
    /// <param name="searchSaved">
    /// Indicates if query is saved. If it is set to false, all search criteria will be copied
    /// </param>
    protected void OnSubscribeLinkClicked(bool searchSaved)
    {
      this.SubscribeLinkClicked.SafeInvoke(this, new SubscribeLinkClickedEventArgs(searchSaved));
    }

    /// <summary>
    /// Fires the unsaved changes changed event
    /// </summary>
    protected void OnUnsavedChangesChanged(UnsavedChangesChangedEventArgs e)
    {
      this.UnsavedChangesChanged.SafeInvoke(this, e);
    }

    /// <summary>
    /// Fires the instruments validated event
    /// </summary>
    protected void OnInstrumentsValidated(bool result)
    {
      this.InstrumentsValidated.SafeInvoke(this, new InstrumentsValidatedEventArgs(result));
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
    public string CurrentQueryName
    {
      // Without changes since the last load, this returns the combo text. With changes, it returns
      // the combo's unsaved-search placeholder, or an empty string when the working query is
      // empty.
      get
      {
        if (this.IsQueryModified())
        {
          if (!this._currentQuery.IsEmpty)
          {
            return this.queryComboBox.UnsavedSearchString;
          }
          else
          {
            return string.Empty;
          }
        }

        return this.queryComboBox.Text;
      }
    }

    /// <summary>
    ///  The four News Access Rights as shown inside MITS
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
    public ReadOnlyCollection<int> NewsAccessRights
    {
      // Read when the Sources tree is built. A source is enabled only if its numeric code is in
      // this list, so a null or empty list disables every source.
      get;

      set;
    }

    /// <summary>
    ///  Returns the refernce to the IShellMethods of the outside control
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
    public IShellMethods Shell { get; set; }

    public AdvancedSearchControl()
    {
      // Both pickers are limited from the start of the day three months back to the end of today,
      // fixed when the control is built. The instruments button is registered with the validation
      // provider under its Name, which is the key ValidateInstruments reports errors against.
      this.InitializeComponent();

      this.dateFrom.CustomFormat = Formatting.GetDateTimePickerCustomFormat();
      this.dateTo.CustomFormat = Formatting.GetDateTimePickerCustomFormat();

      DateTime minDate = MakeFromDate(DateTime.Now.AddMonths(-3));
      DateTime maxDate = MakeToDate(DateTime.Now);

      this.dateFrom.MinDate = minDate;
      this.dateTo.MinDate = minDate;

      this.dateFrom.MaxDate = maxDate;
      this.dateTo.MaxDate = maxDate;

      this.validationProviderInstruments.AddMapping(
        this.btnInstruments.Name,
        this.btnInstruments,
        ErrorIconAlignment.MiddleRight);

      // Sets the first enabled state of New, Save and Delete for the empty working query.
      this.UpdateButtons();
    }

    protected override void Dispose(bool disposing)
    {
      // Drops the reference to the hosting shell before the designer components are disposed.
      this.Shell = null;

      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }

      base.Dispose(disposing);
    }

    public override void InitializeState(IPersistedDataGetter data)
    {
      // Resolved here rather than in the constructor. Every filter dialog and UpdateQueryPanel
      // depend on it, so this must run before they are used.
      this._newsManager = ClientStation.Services.GetService<INewsManager>();

      ModuleItem manageSubscriptionsModule =
        ClientStation.Shell.GetModule("Account.ServiceBilling.ManageSubscriptions");

      // Without that module the subscribe link keeps its designer text.
      if (manageSubscriptionsModule != null)
      {
        this.lblSubscribe.Text = manageSubscriptionsModule.DisplayName;
      }

      try
      {
        // Restoring the combo from persisted data can change its selection; the flag marks that
        // change as coming from the control.
        this._currentlyUpdatingQuery = true;

        this.queryComboBox.UpdateState(data);
      }
      finally
      {
        this._currentlyUpdatingQuery = false;
      }

      this.UpdateButtons();
    }

    public override void PersistState(IPersistedDataSetter data)
    {
      // Saves the combo's queries along with the base settings; InitializeState gives the same
      // kind of data back to the combo through UpdateState.
      base.PersistState(data);
      this.queryComboBox.PersistState(data);
    }

    public void UndoChanges()
    {
      // Restores the baseline name and a fresh clone of the baseline, then repaints. The panel
      // handlers write into the new clone, so the baseline itself stays untouched.
      this.queryComboBox.Text = this._lastSavedQueryName;
      this._currentQuery = this._lastSavedQuery.Clone();
      this.UpdateQueryPanel(this._lastSavedQuery);
    }

    internal void SaveCurrentQuery()
    {
      // Stores a clone of the working query under the current combo text, naming the last saved
      // name as the entry to overwrite. This method does not change _lastSavedQuery or
      // _lastSavedQueryName itself.
      try
      {
        this._currentlyUpdatingQuery = true;

        var newQuery = this.GetCurrentQuery().Clone();
        string newQueryName = this.queryComboBox.Text;

        this.queryComboBox.OverwriteQuery(this._lastSavedQueryName, newQueryName, newQuery);
      }
      finally
      {
        this._currentlyUpdatingQuery = false;
      }

      this.UpdateButtons();
    }

    internal void SetCurrentQuery(News2Query query)
    {
      // Replaces the working query with a clone but keeps the baseline, so IsQueryModified turns
      // true unless the query equals the baseline. When modified, an empty query clears the combo
      // text and a non-empty one is shown under the unsaved-search placeholder.
      try
      {
        this._currentlyUpdatingQuery = true;

        this._currentQuery = query.Clone();

        if (this.IsQueryModified())
        {
          if (query.IsEmpty)
          {
            this.queryComboBox.Text = string.Empty;
          }
          else
          {
            this.queryComboBox.SetQuery(this.queryComboBox.UnsavedSearchString, query);
          }
        }

        // Repainting fires the text, check box and date handlers, which write back into the clone
        // just assigned.
        this.UpdateQueryPanel(query);
      }
      finally
      {
        this._currentlyUpdatingQuery = false;
      }

      this.ValidateInstruments();
    }

    internal void SetCurrentQuery(string queryName)
    {
      // Loads a saved query by name and makes it the new baseline. The working query and
      // _lastSavedQuery are separate clones, and both name fields take queryName. If the combo
      // returns no query for the name, as with the empty name New uses, an empty query is used.
      bool validate = false;

      try
      {
        this._currentlyUpdatingQuery = true;

        this._currentQuery = (this.queryComboBox.GetQuery(queryName) ?? new News2Query()).Clone();

        this.queryComboBox.Text = queryName;
        this._lastSavedQuery = this._currentQuery.Clone();
        this._lastSavedQueryName = queryName;
        this._unsavedQueryName = queryName;

        this.UpdateQueryPanel(this._currentQuery);
        // UpdateButtons calls ValidateInstruments, so this block already refreshes the validation
        // icon.
        this.UpdateButtons();

        validate = true;
      }
      finally
      {
        this._currentlyUpdatingQuery = false;
      }

      if (!validate)
      {
        this.ValidateInstruments();
      }
    }

    internal News2Query GetCurrentQuery()
    {
      // Returns the live working instance. Code that keeps it clones it first, as SaveCurrentQuery
      // and the selection handler do.
      return this._currentQuery;
    }

    internal bool IsQueryModified()
    {
      // True when the combo text differs from the baseline name, or the working query differs from
      // the baseline by value. A rename alone therefore counts as a change.
      return !(this._lastSavedQueryName == this.queryComboBox.Text) || !this.GetCurrentQuery().Equals(this._lastSavedQuery);
    }

    internal bool IsNamedSearch()
    {
      // True when either the baseline name or the combo text is a real name: non-empty and not the
      // combo's placeholder for an unsaved search.
      return (!string.IsNullOrEmpty(this._lastSavedQueryName) && this._lastSavedQueryName != this.queryComboBox.UnsavedSearchString)
             || (!string.IsNullOrEmpty(this.queryComboBox.Text) && this.queryComboBox.Text != this.queryComboBox.UnsavedSearchString);
    }

    private void btnNew_Click(object sender, EventArgs e)
    {
      // Asks before discarding only when something is modified. Loading the empty name resets both
      // the working query and the baseline to empty queries.
      if (this.IsQueryModified() == false
          || UserMessageBox.Show(Strings.ConfirmLoseChanges, Strings.ConfirmTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
      {
        this.SetCurrentQuery(string.Empty);
        this.UpdateButtons();
        this.queryComboBox.Focus();
      }
    }

    private void btnSave_Click(object sender, EventArgs e)
    {
      // Saving needs a name, and saving an empty query needs confirmation. Saving under a
      // different name that already exists also needs confirmation; keeping the baseline's own
      // name overwrites without asking.
      if (string.IsNullOrEmpty(this.queryComboBox.Text))
      {
        MessageBox.Show(Strings.ConfirmSaveNeedsName, Strings.ConfirmSaveNeedsNameTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        this.queryComboBox.Focus();
      }
      else if (this.GetCurrentQuery().IsEmpty == false || UserMessageBox.Show(Strings.ConfirmSaveEmptySearch, Strings.ConfirmTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
      {
        if (this._lastSavedQueryName != this.queryComboBox.Text && this.queryComboBox.Queries.ContainsKey(this.queryComboBox.Text)
            && UserMessageBox.Show(Strings.ConfirmOverwrite, Strings.ConfirmTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
        {
          // Don't save if user says no
        }
        else
        {
          this.SaveCurrentQuery();
        }
      }
    }

    private void btnDelete_Click(object sender, EventArgs e)
    {
      // Deletes the query the combo has selected. When other queries remain, the working query and
      // baseline are left as they were.
      if (UserMessageBox.Show(this, Strings.ConfirmDelete, Strings.ConfirmTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
      {
        try
        {
          this._currentlyUpdatingQuery = true;

          this.queryComboBox.RemoveCurrentQuery();

          if (this.queryComboBox.QueryCount == 0)
          {
            // @NOTE: deleted the only last query, clear current query name, text
            // and last saved query object - othewise btnSave would be enabled
            // and btnDelete would remain disabled

            this._lastSavedQueryName = string.Empty;
            this._lastSavedQuery = new News2Query();

            this._currentQuery = new News2Query();

            this.UpdateQueryPanel(this._lastSavedQuery);
          }
        }
        finally
        {
          this._currentlyUpdatingQuery = false;
        }

        this.ValidateInstruments();
      }
    }

    private void savedQueries_SelectedIndexChanged(object sender, EventArgs e)
    {
      // @NOTE: prevent bug where selecting the same query from the dropdown twice in a row would reset query panel
      // to new state
      if (this._currentlyUpdatingQuery == false
          && this.GetCurrentQuery().Equals(this._lastSavedQuery) == false)
      {
        try
        {
          this._currentlyUpdatingQuery = true;

          // Copied before the dialog, so the entry saved on Yes and the repaint on Cancel do not
          // share the working instance.
          var query = this.GetCurrentQuery().Clone();

          DialogResult result = UserMessageBox.Show(Strings.ConfirmSaveSearch, Strings.ConfirmTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

          switch (result)
          {
            case DialogResult.Yes:
              string queryName = this.queryComboBox.Text; // @NOTE: cache because OverwriteQuery() will set control text
              this.queryComboBox.OverwriteQuery(this._lastSavedQueryName, this._unsavedQueryName, query);
              this.SetCurrentQuery(queryName);
              break;
            case DialogResult.No:
              this.SetCurrentQuery(this.queryComboBox.Text);
              break;
            case DialogResult.Cancel:
              this.queryComboBox.SetQuery(this._lastSavedQueryName, this._lastSavedQuery);
              this.queryComboBox.Text = this._unsavedQueryName;
              this.UpdateQueryPanel(query);
              break;
            default:
              break;
          }
        }
        finally
        {
          this._currentlyUpdatingQuery = false;
        }
      }
      else
      {
        // @NOTE: this is needed because we want to update query panel when query is selected from the dropdown
        this.SetCurrentQuery(this.queryComboBox.Text);
      }
    }

    private void savedQueries_TextUpdate(object sender, EventArgs e)
    {
      // Records the name as the user types it, for use as the save target in the selection prompt.
      this._unsavedQueryName = this.queryComboBox.Text;
      this.UpdateButtons();
    }

    private void txtTerms_TextChanged(object sender, EventArgs e)
    {
      // An empty box is stored as null rather than as an empty string.
      this._currentQuery.SearchTerms = string.IsNullOrEmpty(this.txtTerms.Text) ? null : this.txtTerms.Text;
      this.UpdateButtons();
    }

    private void btnSectors_Click(object sender, EventArgs e)
    {
      // The dialog is preselected from the current space-separated codes. On OK the selection is
      // reduced by BuildQueryString, which gives null when nothing is chosen, and the summary
      // label is rebuilt from the stored string. Cancel leaves the query as it was.
      var nodeData = this._newsManager.GetTree(FilterTreeType.Sectors);
      var multiSelectionControl = this.CreateMultiSelectionControl(
        FilterTreeType.Sectors,
        nodeData,
        this._currentQuery.Sectors,
        string.Empty,
        ClientStation.Resources.GetIconIndex(OtherIcon.ObjectGeneric));

      if ((multiSelectionControl as Form).ShowDialog(this) == DialogResult.OK)
      {
        this._currentQuery.Sectors = BuildQueryString(nodeData, multiSelectionControl.GetSelectedItems());
        this.lblSelectedSectors.Text = News2Utils.BuildFilterText(nodeData, this._currentQuery.Sectors, true);
        this.UpdateButtons();
      }
    }

    private void btnSubjects_Click(object sender, EventArgs e)
    {
      // Same flow as sectors, on the Subjects tree.
      var nodeData = this._newsManager.GetTree(FilterTreeType.Subjects);
      var multiSelectionControl = this.CreateMultiSelectionControl(
        FilterTreeType.Subjects,
        nodeData,
        this._currentQuery.Subjects,
        string.Empty,
        ClientStation.Resources.GetIconIndex(OtherIcon.ObjectGeneric));

      if ((multiSelectionControl as Form).ShowDialog(this) == DialogResult.OK)
      {
        this._currentQuery.Subjects = BuildQueryString(nodeData, multiSelectionControl.GetSelectedItems());
        this.lblSelectedSubjects.Text = News2Utils.BuildFilterText(nodeData, this._currentQuery.Subjects, true);
        this.UpdateButtons();
      }
    }

    private void btnInstruments_Click(object sender, EventArgs e)
    {
      // Uses its own selector, which allows position groups (empty ones too), non-tradable
      // instruments and only the instrument types News2Utils accepts. Stored instruments are
      // checked against the shell before they are preselected. On OK, items without persist data
      // are dropped, the rest simplified and stored, and the label rebuilt.
      using (var multiSelectionForm = new MultiSelectionForm())
      {
        multiSelectionForm.Create<InstrumentTreeSelection, ListSelectionBase>();
        // Reads the parent's font, so the control must be placed in a parent before this runs.
        multiSelectionForm.Font = this.Parent.Font;
        multiSelectionForm.Initialize(null, null);

        multiSelectionForm.Selectee.ImageList = ClientStation.Resources.Icons;
        multiSelectionForm.Selectee.DefaultImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.ObjectInstrument);

        var selector = multiSelectionForm.Selector as InstrumentTreeSelection;

        selector.SupportPositionGroups = true;
        selector.SupportEmptyPositionGroups = true;
        selector.SupportedInstrumentTypes = News2Utils.ValidFilterInstrumentTypes;
        selector.SupportNonTradableInstruments = true;
        selector.ElementsRemovable = true;

        // Not handled in the control itself, so set it again after the form has been initialized
        var selectee = multiSelectionForm.Selectee as ListSelectionBase;
        selectee.NoItemsSelectedItemText = Strings.AllItems;
        selectee.LegalInstrumentTypes = ClientStation.Shell.Connection.ClientVisibleInstruments;

        if (this._currentQuery.Instruments != null)
        {
          List<IMultiSelectionItem> persistedInstruments = new List<IMultiSelectionItem>();

          foreach (var ip in this._currentQuery.Instruments)
          {
            // @NOTE: validity check important after a language pack update: some filtered out
            // instruments may have been loaded from query, but may now have different
            // InstrumentType and thus decided as invalid, populating Symbol, which meant
            // that multiSelectionForm.SetSelectedItems would throw an exception because
            // selecteeItem was not FOUND. this.Shell.Instruments.GetInstrument(ip) returns null.
            if (News2Utils.IsQueryInstrumentValid(this.Shell.Instruments.GetInstrument(ip)))
            {
              persistedInstruments.Add(new InstrumentItemData(ip, true));
            }
          }

          multiSelectionForm.SetSelectedItems(persistedInstruments);
        }

        if (multiSelectionForm.ShowDialog(this) == DialogResult.OK)
        {
          var selectedItems = multiSelectionForm.GetSelectedItems();

          var persistedData = new List<Dalneza.Mits2.Communication.Clients.InstrumentPersistData>();

          foreach (var item in selectedItems)
          {
            var selectedInstrumentItem = item as IMultiSelectionInstrumentItem;
            if (selectedInstrumentItem.InstrumentPersistData != null)
            {
              persistedData.Add(selectedInstrumentItem.InstrumentPersistData);
            }
          }

          // @NOTE: assume list is always flat: all instruments are unique
          persistedData = News2Utils.SimplifyPersistDataList(persistedData);

          this._currentQuery.Instruments = persistedData;

          this.lblSelectedInstruments.Text = News2Utils.BuildInstrumentText(this._currentQuery.Instruments, true);
          this.UpdateButtons();
        }
      }
    }

    private void btnRegions_Click(object sender, EventArgs e)
    {
      // Same flow on the Countries tree; the result goes into Countries and is shown as regions.
      var nodeData = this._newsManager.GetTree(FilterTreeType.Countries);
      var multiSelectionControl = this.CreateMultiSelectionControl(
        FilterTreeType.Countries,
        nodeData,
        this._currentQuery.Countries,
        string.Empty,
        ClientStation.Resources.GetIconIndex(OtherIcon.ObjectGeneric));

      if ((multiSelectionControl as Form).ShowDialog(this) == DialogResult.OK)
      {
        this._currentQuery.Countries = BuildQueryString(nodeData, multiSelectionControl.GetSelectedItems());
        this.lblSelectedRegions.Text = News2Utils.BuildFilterText(nodeData, this._currentQuery.Countries, true);
        this.UpdateButtons();
      }
    }

    private void btnSources_Click(object sender, EventArgs e)
    {
      // Same flow on the Sources tree with a source icon. Its top level is sorted enabled-first,
      // and sources missing from NewsAccessRights appear disabled.
      var nodeData = this._newsManager.GetTree(FilterTreeType.Sources);
      var multiSelectionControl = this.CreateMultiSelectionControl(
        FilterTreeType.Sources,
        nodeData,
        this._currentQuery.Sources,
        string.Empty,
        ClientStation.Resources.GetIconIndex(ModuleIcon.NewsSource));

      if ((multiSelectionControl as Form).ShowDialog(this) == DialogResult.OK)
      {
        this._currentQuery.Sources = BuildQueryString(nodeData, multiSelectionControl.GetSelectedItems());
        this.lblSelectedSources.Text = News2Utils.BuildFilterText(nodeData, this._currentQuery.Sources, true);
        this.UpdateButtons();
      }
    }

    private void checkBoxLive_CheckedChanged(object sender, EventArgs e)
    {
      // Live mode clears both query dates and disables the pickers. Leaving live mode copies the
      // pickers' current range into the query.
      this.dateFrom.Enabled = this.dateTo.Enabled = !this.checkBoxLive.Checked;
      if (this.checkBoxLive.Checked)
      {
        this._currentQuery.FromDate = null;
        this._currentQuery.ToDate = null;
      }
      else
      {
        this.UpdateQueryDates();
      }

      this.UpdateButtons();
    }

    private void UpdateQueryDates()
    {
      // Reads both pickers, swaps them if the start is after the end, and stores whole days:
      // 00:00:00 on the earlier day to 23:59:59 on the later. For example, picking from day 10 to
      // day 3 stores day 3 00:00:00 to day 10 23:59:59.
      DateTime fromDate = this.dateFrom.Value;
      DateTime toDate = this.dateTo.Value;

      if (fromDate.CompareTo(toDate) > 0)
      {
        DateTime temp = toDate;
        toDate = fromDate;
        fromDate = temp;
      }

      this._currentQuery.FromDate = MakeFromDate(fromDate);
      this._currentQuery.ToDate = MakeToDate(toDate);
    }

    private void lbl1week_Click(object sender, EventArgs e)
    {
      // Each quick range leaves live mode and sets a range that ends today; the delegate moves the
      // start of today back by the chosen span.
      this.EnableDateTimeControls((DateTime d) => d.AddDays(-7));
    }

    private void lbl1month_Click(object sender, EventArgs e)
    {
      this.EnableDateTimeControls((DateTime d) => d.AddMonths(-1));
    }

    private void lbl3months_Click(object sender, EventArgs e)
    {
      this.EnableDateTimeControls((DateTime d) => d.AddMonths(-3));
    }

    private void dateTo_ValueChanged(object sender, EventArgs e)
    {
      // Picker values reach the query only outside live mode. This also runs when UpdateQueryPanel
      // sets the pickers.
      if (!this.checkBoxLive.Checked)
      {
        this.UpdateQueryDates();
        this.UpdateButtons();
      }
    }

    private void dateFrom_ValueChanged(object sender, EventArgs e)
    {
      // Mirrors dateTo_ValueChanged for the start picker.
      if (!this.checkBoxLive.Checked)
      {
        this.UpdateQueryDates();
        this.UpdateButtons();
      }
    }

    private void lblSubscribe_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      // With no unsaved changes the event reports false. With changes, Yes saves and reports true,
      // No reports false, and Cancel raises nothing.
      if (!this.IsQueryModified())
      {
        this.OnSubscribeLinkClicked(false);
      }
      else
      {
        var response = UserMessageBox.Show(Strings.ConfirmSaveSearch, Strings.ConfirmTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

        switch (response)
        {
          case DialogResult.Yes:
            this.SaveCurrentQuery();
            this.OnSubscribeLinkClicked(true);
            break;

          case DialogResult.No:
            this.OnSubscribeLinkClicked(false);
            break;

          case DialogResult.Cancel:

            // @NOTE: close registration dialog
            break;
        }
      }
    }

    private void UpdateQueryPanel(News2Query query)
    {
      // Pushes a query's values into every panel control. The controls' handlers write back into
      // _currentQuery, so callers set _currentQuery before calling. Missing dates fall back to the
      // picker limits, and out-of-range dates are clamped: a bad start becomes MinDate and a bad
      // end becomes MaxDate, since DateTimePicker rejects values outside its range.
      this.txtTerms.Text = query.SearchTerms;

      this.lblSelectedSectors.Text = News2Utils.BuildFilterText(this._newsManager.GetTree(FilterTreeType.Sectors), query.Sectors, true);
      this.lblSelectedSubjects.Text = News2Utils.BuildFilterText(this._newsManager.GetTree(FilterTreeType.Subjects), query.Subjects, true);
      this.lblSelectedInstruments.Text = News2Utils.BuildInstrumentText(query.Instruments, true);
      this.lblSelectedRegions.Text = News2Utils.BuildFilterText(this._newsManager.GetTree(FilterTreeType.Countries), query.Countries, true);
      this.lblSelectedSources.Text = News2Utils.BuildFilterText(this._newsManager.GetTree(FilterTreeType.Sources), query.Sources, true);

      bool isLive = query.IsLive;
      DateTime fromDate = query.FromDate ?? this.dateFrom.MinDate;
      DateTime toDate = query.ToDate ?? this.dateTo.MaxDate;

      // Setting Checked fires checkBoxLive_CheckedChanged, which clears or recomputes the query
      // dates. The picker values set below then arrive through their own handlers.
      this.checkBoxLive.Checked = isLive;
      this.dateFrom.Enabled = this.dateTo.Enabled = !isLive;

      if (fromDate < this.dateFrom.MinDate || fromDate > this.dateTo.MaxDate)
      {
        fromDate = this.dateFrom.MinDate;
      }
      if (toDate < this.dateFrom.MinDate || toDate > this.dateTo.MaxDate)
      {
        toDate = this.dateTo.MaxDate;
      }

      this.dateFrom.Value = fromDate;
      this.dateTo.Value = toDate;

      this.UpdateButtons();
    }

    private void UpdateButtons()
    {
      // New is enabled when the working query has content or a saved search is selected. Save
      // needs unsaved changes and valid instruments. Delete needs the combo text to name a saved
      // search. Each call also runs ValidateInstruments and raises UnsavedChangesChanged, so both
      // events fire on every call.
      bool searchSelected = this.queryComboBox.IsSearchUnsaved(this.queryComboBox.Text) == false;
      bool modified = this.IsQueryModified();
      this.btnNew.Enabled = this.GetCurrentQuery().IsEmpty == false || searchSelected;
      bool isValid = this.ValidateInstruments();
      this.btnSave.Enabled = (modified || this._lastSavedQueryName != this.queryComboBox.Text) && isValid;
      this.btnDelete.Enabled = searchSelected;
      this.OnUnsavedChangesChanged(new UnsavedChangesChangedEventArgs((modified || this._lastSavedQueryName != this.queryComboBox.Text)));
    }

    private IMultiSelection CreateMultiSelectionControl(FilterTreeType filterTreeType, NodeData xmlNode, string selectedCodes, string filterText, int iconIndex)
    {
      // Builds a selection dialog over one unnamed root that holds the converted tree. The current
      // codes are split on spaces and matched during conversion to give the preselected items. A
      // null or empty string preselects nothing, because an empty code never equals a non-empty
      // node code. Callers show the result as a Form.
      MultiSelectionForm form = new MultiSelectionForm();
      form.Create<News2StringTreeSelection, ListSelectionBase>();
      form.Font = this.Parent.Font;

      // A negative icon index leaves both lists without images.
      if (iconIndex >= 0)
      {
        form.Selector.ImageList = ClientStation.Resources.Icons;
        form.Selector.DefaultImageIndex = iconIndex;
        form.Selectee.ImageList = ClientStation.Resources.Icons;
        form.Selectee.DefaultImageIndex = iconIndex;
      }

      MultiSelectionStringTreeNode rootNode = new MultiSelectionStringTreeNode();

      var selectedCodesList = new List<string>((selectedCodes ?? string.Empty).Split(' '));
      var selectedItems = new List<IMultiSelectionItem>();

      this.ConvertNodeDataMultiSelectionTreeNode(filterTreeType, xmlNode, rootNode, string.Empty, selectedCodesList, selectedItems);

      if (filterTreeType == FilterTreeType.Sources)
      {
        // Only the root's direct children are sorted; deeper levels keep the tree order.
        rootNode.Children.Sort(EnabledAndNameComparison);
      }

      List<IMultiSelectionItem> rootNodes = new List<IMultiSelectionItem>
      {
        rootNode
      };

      form.Initialize(rootNodes, rootNodes);
      form.Selector.ElementsRemovable = true;
      form.Selectee.NoItemsSelectedItemText = Strings.AllItems;

      form.SetSelectedItems(selectedItems);

      if (string.IsNullOrEmpty(filterText) == false)
      {
        form.Selector.SetFilter(filterText);
      }

      return form;
    }

    private void ConvertNodeDataMultiSelectionTreeNode(FilterTreeType filterTreeType, NodeData data, IMultiSelectionStringTreeItem node, string currentCode, ICollection<string> selectedCodes, ICollection<IMultiSelectionItem> items)
    {
      // Recursively copies the NodeData tree under node and gives each coded node a path code
      // built from its ancestors, such as A\A1. A node without a code adds no level: its children
      // hang on the current tree node and, since code stays null, start a new path. A selected
      // code matches its bare code or full path, ignoring case, and is removed after one match.
      string code = null;

      if (string.IsNullOrEmpty(data.Code) == false)
      {
        if (string.IsNullOrEmpty(currentCode) == false)
        {
          code = string.Format(
            "{0}{1}{2}",
            currentCode,
            UniqueCodeSeparator,
            data.Code);
        }
        else
        {
          code = data.Code;
        }

        string selectedCode = null;

        foreach (string code2 in selectedCodes)
        {
          if (code2.Equals(data.Code, StringComparison.OrdinalIgnoreCase)
              || code2.Equals(code, StringComparison.OrdinalIgnoreCase))
          {
            items.Add(new StringItemData(code, data.Description.Trim(), true));

            selectedCode = code2;
            break;
          }
        }

        if (string.IsNullOrEmpty(selectedCode) == false)
        {
          selectedCodes.Remove(selectedCode);
        }

        bool isNewsAccessEnabled = true;

        // Filter disabled sources - don't load them in the list of available sources to create subscription to
        if (filterTreeType == FilterTreeType.Sources)
        {
          // Source codes are parsed as integers and checked against NewsAccessRights; nodes of the
          // other trees are always enabled.
          isNewsAccessEnabled = this.NewsAccessRights != null && this.NewsAccessRights.Count > 0 && this.NewsAccessRights.Contains(int.Parse(data.Code));
        }

        MultiSelectionStringTreeNode childNode = new MultiSelectionStringTreeNode(
          code,
          data.Description.Trim(),
          isNewsAccessEnabled);

        node.Children.Add(childNode);

        // Descends so this node's children attach under the new tree node.
        node = childNode;
      }

      foreach (var childData in data.Children)
      {
        this.ConvertNodeDataMultiSelectionTreeNode(filterTreeType, childData, node, code, selectedCodes, items);
      }
    }

    /// <summary>
    /// Refines the selected item list to contain only those codes that are not covered by other (i.e. parent) codes
    /// </summary>
    internal static string BuildQueryString(NodeData rootNode, List<IMultiSelectionItem> selectedItems)
    {
      // Returns null when nothing is selected or nothing is left after refinement; otherwise the
      // complete codes joined by single spaces. Incomplete entries only mark partly selected
      // parents and are never written. For example, if A has children A1 and A2, selecting both
      // yields A, and selecting only A1 yields A\A1.
      string queryString = null;

      if (selectedItems.Count > 0)
      {
        List<string> selectedCodes = selectedItems.ConvertAll(
          s => ((IMultiSelectionStringItem)s).Id);

        List<SearchResult> searchResults = new List<SearchResult>();
        RefineListOfSelectedCodes(rootNode, null, selectedCodes, searchResults, string.Empty);

        if (searchResults.Count > 0)
        {
          StringBuilder outputString = new StringBuilder();

          foreach (var searchResult in searchResults)
          {
            if (searchResult.Incomplete == false)
            {
              outputString.Append(searchResult.Code);
              outputString.Append(' ');
            }
          }

          queryString = outputString.ToString().TrimEnd();
        }
      }

      return queryString;
    }

    private static void RefineListOfSelectedCodes(NodeData currentNode, NodeData parentNode, IList<string> selectedItems, List<SearchResult> searchResults, string prefix)
    {
      // Walks the tree, where prefix is currentNode's path plus a trailing separator. If a
      // selected item is exactly this node's path, the node is recorded as complete and its
      // children are not visited. Otherwise the remaining items are split among the children by
      // path prefix, and each child is refined in turn. A coded node with child results is
      // complete only when every child is complete; it then removes its children's results, so its
      // own code replaces theirs.
      SearchResult currentNodeSearchResult = null;

      if (string.IsNullOrEmpty(currentNode.Code) == false)
      {
        for (int i = 0; i < selectedItems.Count; i++)
        {
          string selectedItem = selectedItems[i];

          // A directly selected node: the item equals prefix without its trailing separator. For
          // example, prefix A\A1\ matches the item A\A1.
          if (currentNode.Code != null && selectedItem.EndsWith(currentNode.Code) && prefix == selectedItem + UniqueCodeSeparator)
          {
            selectedItems.RemoveAt(i);

            currentNodeSearchResult = new SearchResult
              {
                Code = selectedItem,
                Incomplete = false,
              };

            searchResults.Add(currentNodeSearchResult);

            break;
          }
        }
      }

      if (currentNodeSearchResult == null && selectedItems.Count > 0)
      {
        // Having remaining search strings that match this node means that we are at an intermediate node
        // of the search path. First process the child nodes.
        // By walking back up from the recursion, we build an evalation of the number and completeness status
        // of the children. We can then decide if we have to add an entry below. That is indicated by
        // currentNodeSearchResult being non-null at the end.
        int numCompleteChildren = 0;
        int numIncompleteChildren = 0;

        foreach (NodeData childNode in currentNode.Children)
        {
          var unprocessedSelectedItems = new List<string>();

          for (int i = 0; i < selectedItems.Count; i++)
          {
            // Moves items on this child's path out of the shared list; the i-- makes up for
            // RemoveAt shifting the later items down.
            if (selectedItems[i] == prefix + childNode.Code || selectedItems[i].StartsWith(prefix + childNode.Code + UniqueCodeSeparator))
            {
              unprocessedSelectedItems.Add(selectedItems[i]);
              selectedItems.RemoveAt(i);
              i--;
            }
          }

          RefineListOfSelectedCodes(childNode, currentNode, unprocessedSelectedItems, searchResults, prefix + childNode.Code + UniqueCodeSeparator);

          // This returns an entry with IsComplete and a code starting with currCodePrefix
          SearchResult childSearchResult = searchResults.Find(s => s.Code == prefix + childNode.Code);

          // A child with no selected items leaves no result and counts neither way, so any
          // untouched child makes the parent incomplete.
          if (childSearchResult != null)
          {
            if (childSearchResult.Incomplete)
            {
              numIncompleteChildren++;
            }
            else
            {
              numCompleteChildren++;
            }
          }
        }

        // Prefix without its trailing separator is this node's own path. For example, A1 and A2
        // both complete under A give numCompleteChildren 2, equal to the child count, so A is
        // complete; only one of the two leaves A incomplete.
        if ((currentNode.Code != null) && (numCompleteChildren + numIncompleteChildren > 0))
        {
          currentNodeSearchResult = new SearchResult
            {
              Code = prefix.Substring(0, prefix.Length - UniqueCodeSeparator.Length),
              Incomplete = currentNode.Children.Count != numCompleteChildren,
            };

          searchResults.Add(currentNodeSearchResult);
        }
      }

      // Remove all completed children from result collection:
      if (currentNodeSearchResult != null && currentNodeSearchResult.Incomplete == false)
      {
        // For each child, if a subnode is found in the completed items, remove it

        // we would actually get a collision if we searched for Code matching in all characters, because A, B, C categories would match each other
        // For Sources, a\ or a \ could also match a group of sources
        foreach (NodeData childItem in currentNode.Children)
        {
          NodeData child = childItem;

          // Matches on the end of the child's bare code and removes at most one result per child.
          SearchResult searchResult = searchResults.Find(s => s.Code.EndsWith(child.Code));

          if (searchResult != null)
          {
            searchResults.Remove(searchResult);
          }
        }
      }
    }

    private void EnableDateTimeControls(GetFromDate getFromDate)
    {
      // Leaving live mode first lets its handler store the old picker range. The end is then set
      // to the end of today and the start to the delegate's shift of today's start, each updating
      // the query through its ValueChanged handler.
      this.dateFrom.Enabled = this.dateTo.Enabled = true;
      this.checkBoxLive.Checked = false;
      this.dateTo.Value = MakeToDate(DateTime.Now);
      this.dateFrom.Value = getFromDate(MakeFromDate(DateTime.Now));
    }

    private static DateTime MakeFromDate(DateTime dateTime)
    {
      // Start of the given calendar day at 00:00:00, marked Utc without converting the time.
      return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 0, 0, 0, DateTimeKind.Utc);
    }

    private static DateTime MakeToDate(DateTime dateTime)
    {
      // End of the given calendar day at 23:59:59, marked Utc in the same way.
      return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 23, 59, 59, DateTimeKind.Utc);
    }

    public bool ValidateInstruments()
    {
      // Replaces the provider's result on each call, so a valid query clears an earlier error
      // icon. On failure the message names the instrument News2Utils reports. InstrumentsValidated
      // is raised with the outcome either way.
      bool result = true;

      ValidationResult validationResult = new ValidationResult(null, null);

      Dalneza.Mits2.Communication.Clients.InstrumentData invalidInstrument = null;

      // @NOTE: validation fails if a query with a mandatory (e.g. futures root) has been loaded and changes
      // were made and btnSave was clicked to save it, revalidation calls to this function immediately
      // start failing because AllQueryInstrumentsAreValid() returns false due to the non-validity of mandatory()
      if (News2Utils.AllQueryInstrumentsAreValid(this._currentQuery, this.Shell, ref invalidInstrument) == false)
      {
        validationResult.AddEntry(ValidationStatus.Error, this.btnInstruments.Name, string.Format(Strings.InvalidInstrumentsInQuery1, invalidInstrument.Symbol));
        result = false;
      }

      this.validationProviderInstruments.ValidationResult = validationResult;

      this.OnInstrumentsValidated(result);

      return result;
    }

    /// <summary>
    /// Designer layout. lblTo exists only as a local. The live check box starts checked before its
    /// handler is attached, so no handler runs during setup. The combo's SelectedIndexChanged and
    /// TextUpdate are wired to the saved-query logic. Each SetChildIndex(…, 0) moves a control to
    /// the front of the z-order, so the last one set ends up topmost.
    /// </summary>
    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(AdvancedSearchControl));
      this.btnNew = new Button();
      this.btnSave = new Button();
      this.btnDelete = new Button();
      this.txtTerms = new TextBox();
      this.lblTerms = new Label();
      this.lblRegions = new Label();
      this.dateFrom = new DateTimePicker();
      this.dateTo = new DateTimePicker();
      this.checkBoxLive = new CheckBox();
      this.lblFrom = new Label();
      this.lblSectors = new Label();
      this.lblSubjects = new Label();
      this.lblInstruments = new Label();
      this.lblSubscriptions = new Label();
      this.lbl1week = new Label();
      this.lbl1month = new Label();
      this.lbl3months = new Label();
      this.btnInstruments = new Button();
      this.btnSectors = new Button();
      this.lblSelectedSectors = new Label();
      this.btnSubjects = new Button();
      this.lblSelectedSubjects = new Label();
      this.lblSelectedRegions = new Label();
      this.btnRegions = new Button();
      this.lblSelectedSources = new Label();
      this.btnSources = new Button();
      this.lblSelectedInstruments = new Label();
      this.lblSubscribe = new LinkLabel();
      this.queryComboBox = new AdvancedSearchComboBox();
      this.headerLabel2 = new Dalneza.FrontEnd.ClientStation.Controls.HeaderLabel();
      this.lblPeriod = new Dalneza.FrontEnd.ClientStation.Controls.HeaderLabel();
      Label lblTo = new Label();
      this.validationProviderInstruments = new Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider(this.components);
      ((ISupportInitialize)this.validationProviderInstruments).BeginInit();
      this.SuspendLayout();

      // validationProviderInstruments
      this.validationProviderInstruments.ContainerControl = this;

      // lblTabCaption
      resources.ApplyResources(this.lblTabCaption, "lblTabCaption");

      // lblTo
      resources.ApplyResources(lblTo, "lblTo");
      lblTo.Name = "lblTo";

      // btnNew
      resources.ApplyResources(this.btnNew, "btnNew");
      this.btnNew.Name = "btnNew";
      this.btnNew.UseVisualStyleBackColor = true;
      this.btnNew.Click += new EventHandler(this.btnNew_Click);

      // btnSave
      resources.ApplyResources(this.btnSave, "btnSave");
      this.btnSave.Name = "btnSave";
      this.btnSave.UseVisualStyleBackColor = true;
      this.btnSave.Click += new EventHandler(this.btnSave_Click);

      // btnDelete
      resources.ApplyResources(this.btnDelete, "btnDelete");
      this.btnDelete.Name = "btnDelete";
      this.btnDelete.UseVisualStyleBackColor = true;
      this.btnDelete.Click += new EventHandler(this.btnDelete_Click);

      // txtTerms
      resources.ApplyResources(this.txtTerms, "txtTerms");
      this.txtTerms.Name = "txtTerms";
      this.txtTerms.TextChanged += new EventHandler(this.txtTerms_TextChanged);

      // lblTerms
      resources.ApplyResources(this.lblTerms, "lblTerms");
      this.lblTerms.Name = "lblTerms";

      // lblRegions
      resources.ApplyResources(this.lblRegions, "lblRegions");
      this.lblRegions.Name = "lblRegions";

      // dateFrom
      resources.ApplyResources(this.dateFrom, "dateFrom");
      this.dateFrom.Format = DateTimePickerFormat.Custom;
      this.dateFrom.Name = "dateFrom";
      this.dateFrom.ValueChanged += new EventHandler(this.dateFrom_ValueChanged);

      // dateTo
      resources.ApplyResources(this.dateTo, "dateTo");
      this.dateTo.Format = DateTimePickerFormat.Custom;
      this.dateTo.Name = "dateTo";
      this.dateTo.ValueChanged += new EventHandler(this.dateTo_ValueChanged);

      // checkBoxLive
      this.checkBoxLive.Checked = true;
      this.checkBoxLive.CheckState = CheckState.Checked;
      resources.ApplyResources(this.checkBoxLive, "checkBoxLive");
      this.checkBoxLive.Name = "checkBoxLive";
      this.checkBoxLive.UseVisualStyleBackColor = true;
      this.checkBoxLive.CheckedChanged += new EventHandler(this.checkBoxLive_CheckedChanged);

      // lblFrom
      resources.ApplyResources(this.lblFrom, "lblFrom");
      this.lblFrom.Name = "lblFrom";

      // lblSectors
      resources.ApplyResources(this.lblSectors, "lblSectors");
      this.lblSectors.Name = "lblSectors";

      // lblSubjects
      resources.ApplyResources(this.lblSubjects, "lblSubjects");
      this.lblSubjects.Name = "lblSubjects";

      // lblInstruments
      resources.ApplyResources(this.lblInstruments, "lblInstruments");
      this.lblInstruments.Name = "lblInstruments";

      // lblSubscriptions
      resources.ApplyResources(this.lblSubscriptions, "lblSubscriptions");
      this.lblSubscriptions.Name = "lblSubscriptions";

      // lbl1week
      this.lbl1week.Cursor = Cursors.Hand;
      resources.ApplyResources(this.lbl1week, "lbl1week");
      this.lbl1week.Name = "lbl1week";
      this.lbl1week.Click += new EventHandler(this.lbl1week_Click);

      // lbl1month
      this.lbl1month.Cursor = Cursors.Hand;
      resources.ApplyResources(this.lbl1month, "lbl1month");
      this.lbl1month.Name = "lbl1month";
      this.lbl1month.Click += new EventHandler(this.lbl1month_Click);

      // lbl3months
      this.lbl3months.Cursor = Cursors.Hand;
      resources.ApplyResources(this.lbl3months, "lbl3months");
      this.lbl3months.Name = "lbl3months";
      this.lbl3months.Click += new EventHandler(this.lbl3months_Click);

      // btnInstruments
      resources.ApplyResources(this.btnInstruments, "btnInstruments");
      this.btnInstruments.FlatAppearance.BorderSize = 0;
      this.btnInstruments.Name = "btnInstruments";
      this.btnInstruments.UseVisualStyleBackColor = true;
      this.btnInstruments.Click += new EventHandler(this.btnInstruments_Click);

      // btnSectors
      resources.ApplyResources(this.btnSectors, "btnSectors");
      this.btnSectors.FlatAppearance.BorderSize = 0;
      this.btnSectors.Name = "btnSectors";
      this.btnSectors.UseVisualStyleBackColor = true;
      this.btnSectors.Click += new EventHandler(this.btnSectors_Click);

      // lblSelectedSectors
      resources.ApplyResources(this.lblSelectedSectors, "lblSelectedSectors");
      this.lblSelectedSectors.AutoEllipsis = true;
      this.lblSelectedSectors.ForeColor = System.Drawing.Color.FromArgb(180, 109, 4);
      this.lblSelectedSectors.Name = "lblSelectedSectors";

      // btnSubjects
      resources.ApplyResources(this.btnSubjects, "btnSubjects");
      this.btnSubjects.FlatAppearance.BorderSize = 0;
      this.btnSubjects.Name = "btnSubjects";
      this.btnSubjects.UseVisualStyleBackColor = true;
      this.btnSubjects.Click += new EventHandler(this.btnSubjects_Click);

      // lblSelectedSubjects
      resources.ApplyResources(this.lblSelectedSubjects, "lblSelectedSubjects");
      this.lblSelectedSubjects.AutoEllipsis = true;
      this.lblSelectedSubjects.ForeColor = System.Drawing.Color.FromArgb(180, 109, 4);
      this.lblSelectedSubjects.Name = "lblSelectedSubjects";

      // lblSelectedRegions
      resources.ApplyResources(this.lblSelectedRegions, "lblSelectedRegions");
      this.lblSelectedRegions.AutoEllipsis = true;
      this.lblSelectedRegions.ForeColor = System.Drawing.Color.FromArgb(180, 109, 4);
      this.lblSelectedRegions.Name = "lblSelectedRegions";

      // btnRegions
      resources.ApplyResources(this.btnRegions, "btnRegions");
      this.btnRegions.FlatAppearance.BorderSize = 0;
      this.btnRegions.Name = "btnRegions";
      this.btnRegions.UseVisualStyleBackColor = true;
      this.btnRegions.Click += new EventHandler(this.btnRegions_Click);

      // lblSelectedSources
      resources.ApplyResources(this.lblSelectedSources, "lblSelectedSources");
      this.lblSelectedSources.AutoEllipsis = true;
      this.lblSelectedSources.ForeColor = System.Drawing.Color.FromArgb(180, 109, 4);
      this.lblSelectedSources.Name = "lblSelectedSources";

      // btnSources
      resources.ApplyResources(this.btnSources, "btnSources");
      this.btnSources.FlatAppearance.BorderSize = 0;
      this.btnSources.Name = "btnSources";
      this.btnSources.UseVisualStyleBackColor = true;
      this.btnSources.Click += new EventHandler(this.btnSources_Click);

      // lblSelectedInstruments
      resources.ApplyResources(this.lblSelectedInstruments, "lblSelectedInstruments");
      this.lblSelectedInstruments.AutoEllipsis = true;
      this.lblSelectedInstruments.ForeColor = System.Drawing.Color.FromArgb(180, 109, 4);
      this.lblSelectedInstruments.Name = "lblSelectedInstruments";

      // lblSubscribe
      resources.ApplyResources(this.lblSubscribe, "lblSubscribe");
      this.lblSubscribe.Name = "lblSubscribe";
      this.lblSubscribe.TabStop = true;
      this.lblSubscribe.UseCompatibleTextRendering = true;
      this.lblSubscribe.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lblSubscribe_LinkClicked);

      // queryComboBox
      resources.ApplyResources(this.queryComboBox, "queryComboBox");
      this.queryComboBox.FormattingEnabled = true;
      this.queryComboBox.Name = "queryComboBox";
      this.queryComboBox.ShowEmptySearch = false;
      this.queryComboBox.SelectedIndexChanged += new EventHandler(this.savedQueries_SelectedIndexChanged);
      this.queryComboBox.TextUpdate += new EventHandler(this.savedQueries_TextUpdate);

      // headerLabel2
      resources.ApplyResources(this.headerLabel2, "headerLabel2");
      this.headerLabel2.LineColor = System.Drawing.SystemColors.Control;
      this.headerLabel2.Name = "headerLabel2";
      this.headerLabel2.TabStop = false;

      // lblPeriod
      resources.ApplyResources(this.lblPeriod, "lblPeriod");
      this.lblPeriod.LineColor = System.Drawing.SystemColors.Control;
      this.lblPeriod.Name = "lblPeriod";
      this.lblPeriod.TabStop = false;

      // AdvancedSearchControl
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.Transparent;
      this.Controls.Add(this.lblPeriod);
      this.Controls.Add(this.headerLabel2);
      this.Controls.Add(this.lblSubscribe);
      this.Controls.Add(this.lblSectors);
      this.Controls.Add(this.queryComboBox);
      this.Controls.Add(this.lblSelectedInstruments);
      this.Controls.Add(this.lblSelectedSources);
      this.Controls.Add(this.btnSources);
      this.Controls.Add(this.lblSelectedRegions);
      this.Controls.Add(this.btnRegions);
      this.Controls.Add(this.lblSelectedSubjects);
      this.Controls.Add(this.btnSubjects);
      this.Controls.Add(this.lblSelectedSectors);
      this.Controls.Add(this.btnSectors);
      this.Controls.Add(this.btnInstruments);
      this.Controls.Add(this.lbl3months);
      this.Controls.Add(this.lbl1month);
      this.Controls.Add(this.lbl1week);
      this.Controls.Add(this.lblSubscriptions);
      this.Controls.Add(this.lblInstruments);
      this.Controls.Add(this.lblSubjects);
      this.Controls.Add(lblTo);
      this.Controls.Add(this.lblFrom);
      this.Controls.Add(this.checkBoxLive);
      this.Controls.Add(this.dateTo);
      this.Controls.Add(this.dateFrom);
      this.Controls.Add(this.lblRegions);
      this.Controls.Add(this.lblTerms);
      this.Controls.Add(this.txtTerms);
      this.Controls.Add(this.btnDelete);
      this.Controls.Add(this.btnSave);
      this.Controls.Add(this.btnNew);
      this.Name = "AdvancedSearchControl";
      this.Controls.SetChildIndex(this.lblTabCaption, 0);
      this.Controls.SetChildIndex(this.btnNew, 0);
      this.Controls.SetChildIndex(this.btnSave, 0);
      this.Controls.SetChildIndex(this.btnDelete, 0);
      this.Controls.SetChildIndex(this.txtTerms, 0);
      this.Controls.SetChildIndex(this.lblTerms, 0);
      this.Controls.SetChildIndex(this.lblRegions, 0);
      this.Controls.SetChildIndex(this.dateFrom, 0);
      this.Controls.SetChildIndex(this.dateTo, 0);
      this.Controls.SetChildIndex(this.checkBoxLive, 0);
      this.Controls.SetChildIndex(this.lblFrom, 0);
      this.Controls.SetChildIndex(lblTo, 0);
      this.Controls.SetChildIndex(this.lblSubjects, 0);
      this.Controls.SetChildIndex(this.lblInstruments, 0);
      this.Controls.SetChildIndex(this.lblSubscriptions, 0);
      this.Controls.SetChildIndex(this.lbl1week, 0);
      this.Controls.SetChildIndex(this.lbl1month, 0);
      this.Controls.SetChildIndex(this.lbl3months, 0);
      this.Controls.SetChildIndex(this.btnInstruments, 0);
      this.Controls.SetChildIndex(this.btnSectors, 0);
      this.Controls.SetChildIndex(this.lblSelectedSectors, 0);
      this.Controls.SetChildIndex(this.btnSubjects, 0);
      this.Controls.SetChildIndex(this.lblSelectedSubjects, 0);
      this.Controls.SetChildIndex(this.btnRegions, 0);
      this.Controls.SetChildIndex(this.lblSelectedRegions, 0);
      this.Controls.SetChildIndex(this.btnSources, 0);
      this.Controls.SetChildIndex(this.lblSelectedSources, 0);
      this.Controls.SetChildIndex(this.lblSelectedInstruments, 0);
      this.Controls.SetChildIndex(this.queryComboBox, 0);
      this.Controls.SetChildIndex(this.lblSectors, 0);
      this.Controls.SetChildIndex(this.lblSubscribe, 0);
      this.Controls.SetChildIndex(this.headerLabel2, 0);
      this.Controls.SetChildIndex(this.lblPeriod, 0);
      ((ISupportInitialize)this.validationProviderInstruments).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// A refined code together with its completeness state
    /// </summary>
    private class SearchResult
    {
      /// <summary>
      /// Full backslash-joined path of the node, as used in the query string.
      /// </summary>
      public string Code { get; set; }

      /// <summary>
      /// True when only some of the node's children are selected; such entries are never written
      /// out.
      /// </summary>
      public bool Incomplete { get; set; }
    }

    /// <summary>
    /// Delegate to get a new DateTime
    /// </summary>
    private delegate DateTime GetFromDate(DateTime toDate);
  }
}
