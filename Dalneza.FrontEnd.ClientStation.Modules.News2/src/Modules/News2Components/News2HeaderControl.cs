/*
 * Header strip that combines a saved-search combo, an advanced-search button and a
 * filter/highlight box. It raises QueryUpdated when the effective query or filter text changes.
 * Changes are debounced: each one stamps Environment.TickCount, and an update runs at once only if
 * more than 400 ms have passed since the last stamp. Otherwise a 200 ms timer retries until that
 * holds. Settings are read and written through delegates supplied by Initialize, which must run
 * before UpdateQueries or the advanced button is used.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using System.Windows.Forms;


namespace Dalneza.FrontEnd.ClientStation.Modules.News2Components
{
	public class News2HeaderControl : FlowLayoutPanel
	{
		/// <summary>
		/// Carries the combo text, the current query and the filter text. The filter text is null
		/// when filtering is off.
		/// </summary>
		internal event EventHandler<QueryEventArgs> QueryUpdated;
		public delegate ModuleSettings GetSettingsDelegate();
		public delegate void SetSettingsDelegate(ModuleSettings settings);

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ReadOnlyCollection<int> NewsAccessRights { get; set; }

		private void OnQueryUpdated(QueryEventArgs args)
		{
			QueryUpdated.SafeInvoke(this, args);
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IShellMethods Shell { get; set; }

		[DefaultValue(null)]
		[Description("Tooltip provider to use")]
		public ToolTip ToolTipProvider
		{
			get => filterAndHighlightControl.ToolTipProvider;
			set => filterAndHighlightControl.ToolTipProvider = value;
		}

		public News2HeaderControl()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Shell is cleared before the base disposal so the control no longer holds on to the
		/// shell.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			Shell = null;
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// This stores the settings delegates and then immediately calls UpdateQueries, which calls
		/// _getSettings. The order matters, because before this point the delegate is null.
		/// </summary>
		internal void Initialize(News2HeadlineGridView gridView,
			GetSettingsDelegate getSettingsDelegate, SetSettingsDelegate setSettingsDelegate)
		{
			gridView.SetupFilterHighlightControl(filterAndHighlightControl);
			_getSettings = getSettingsDelegate;
			_setSettings = setSettingsDelegate;
			UpdateQueries();
		}

		public News2Query GetQuery()
		{
			return advancedSearchCombo.CurrentQuery;
		}

		/// <summary>
		/// Restores a query and filter without raising QueryUpdated itself. An unsaved name puts
		/// the query under the unsaved-search entry, or clears the text if the query is empty. A
		/// saved name is selected by its text. A non-empty filter also switches filtering on.
		/// </summary>
		internal void SetQuery(string initialQueryName,
			News2Query initialQuery, string filterText)
		{
			if (advancedSearchCombo.IsSearchUnsaved(initialQueryName))
			{
				if (initialQuery.IsEmpty)
				{
					advancedSearchCombo.Text = "";
				}
				else
				{
					advancedSearchCombo.SetQuery(advancedSearchCombo.UnsavedSearchString, initialQuery);
				}
			}
			else
			{
				advancedSearchCombo.Text = initialQueryName;
			}
			if (string.IsNullOrEmpty(filterText))
			{
				_filterText = "";
				filterAndHighlightControl.Text = "";
			}
			else
			{
				_filterText = filterText;
				filterAndHighlightControl.Text = filterText;
				filterAndHighlightControl.IsFiltered = true;
			}
		}

		/// <summary>
		/// When the settings are null, the combo is refreshed from a default transformer, which
		/// clears the saved-search state instead of failing.
		/// </summary>
		internal void UpdateQueries()
		{
			ModuleSettings settings = _getSettings();
			var transformer = new ModuleSettingsPersistable();
			if (settings != null)
			{
				transformer.SetModuleSettings(settings);
			}
			advancedSearchCombo.UpdateState(transformer);
		}

		internal void SetFocusInSearchField()
		{
			filterAndHighlightControl.Focus();
		}

		/// <summary>
		/// An unsaved query is handed to the dialog as a clone, so dialog edits touch the combo
		/// only on OK. A saved search is passed by name. On OK the steps run in order: settings are
		/// built, the query is applied, the combo is refreshed, the settings are persisted, and
		/// then QueryUpdated fires. The subscribe-link result is checked whatever the dialog
		/// returned.
		/// </summary>
		private void btnAdvanced_Click(object sender, EventArgs e)
		{
			using (var asd = new AdvancedSearchDialog(_getSettings(), NewsAccessRights, Shell))
			{
				if (advancedSearchCombo.IsSearchUnsaved(advancedSearchCombo.Text))
				{
					asd.Query = advancedSearchCombo.CurrentQuery.Clone();
				}
				else
				{
					asd.QueryName = advancedSearchCombo.Text;
				}

				DialogResult dr = asd.ShowDialog(this);
				if (dr == DialogResult.OK)
				{
					ModuleSettings newSettings = asd.GetSettingsForSave();
					var transformer = new ModuleSettingsPersistable();
					if (newSettings != null)
					{
						transformer.SetModuleSettings(newSettings);
					}
					ChangeQuery(asd.QueryName, asd.Query);
					advancedSearchCombo.UpdateState(transformer);
					_setSettings(newSettings);
					OnQueryUpdated(new QueryEventArgs(advancedSearchCombo.Text,
						advancedSearchCombo.CurrentQuery, _filterText));
				}
				if (asd.Result == AdvancedSearchDialog.ASWDialogResult.SubscribeLinkClicked)
				{
					OnSubscribeLinkClicked();
				}
			}
		}

		/// <summary>
		/// Setting _filterQuery here means the next debounce check sees no query change, so the
		/// event raised by the dialog path is not repeated. An unnamed query goes under the unsaved
		/// entry unless it is empty, in which case the combo text is blanked.
		/// </summary>
		private void ChangeQuery(string name, News2Query query)
		{
			_filterQuery = query.Clone();
			if (string.IsNullOrEmpty(name) || name == advancedSearchCombo.UnsavedSearchString)
			{
				if (query.IsEmpty)
				{
					advancedSearchCombo.SetQuery("", query);
				}
				else
				{
					advancedSearchCombo.SetQuery(advancedSearchCombo.UnsavedSearchString, query);
				}
			}
			else
			{
				advancedSearchCombo.SetQuery(name, query);
			}
		}

		internal event EventHandler<EventArgs> SubscribeLinkClicked;

		protected void OnSubscribeLinkClicked()
		{
			SubscribeLinkClicked.SafeInvoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// An empty selection also clears the filter text. The timestamp is taken after the check,
		/// so a second change within 400 ms is deferred to the timer.
		/// </summary>
		private void advancedSearchCombo_SelectedValueChanged(object sender, EventArgs e)
		{
			if (advancedSearchCombo.Text == "")
			{
				_filterText = "";
				filterAndHighlightControl.Text = "";
			}
			if (!FilterUpdateIfNoneRecent())
			{
				filterChangeTimer.Start();
			}
			_filterChangeLastTickCount = Environment.TickCount;
		}

		private string _filterText;
		private News2Query _filterQuery;

		/// <summary>
		/// Toggling filtering behaves like a combo change. While filtering stays on, every text
		/// edit is deferred to the timer so typing settles first. Highlight-only edits with
		/// filtering off are left unhandled.
		/// </summary>
		private void FilterAndHighlightControl_FilterOrHighlightChanged(object sender, HandledEventArgs e)
		{
			if (filterAndHighlightControl.IsFiltered != _previousIsFiltered)
			{
				if (!FilterUpdateIfNoneRecent())
				{
					filterChangeTimer.Start();
				}
				_filterChangeLastTickCount = Environment.TickCount;
				e.Handled = true;
			}
			else if (filterAndHighlightControl.IsFiltered)
			{
				filterChangeTimer.Start();
				_filterChangeLastTickCount = Environment.TickCount;
				e.Handled = true;
			}
			_previousIsFiltered = filterAndHighlightControl.IsFiltered;
		}

		private GetSettingsDelegate _getSettings;
		private SetSettingsDelegate _setSettings;

		private const int FilterChangeDelayMillis = 400;
		private int _filterChangeLastTickCount;
		private bool _previousIsFiltered;

		/// <summary>
		/// The timer stops only after an update has actually run. Until then it keeps firing every
		/// 200 ms.
		/// </summary>
		private void FilterUpdateTimer_Tick(object sender, EventArgs e)
		{
			if (FilterUpdateIfNoneRecent())
			{
				filterChangeTimer.Stop();
			}
		}

		/// <summary>
		/// For example, if the last change was at tick 1000, a check at 1300 gives 300, returns
		/// false and waits. A check at 1500 gives 500, so it proceeds. QueryUpdated fires only if
		/// the filter text or query differs from the last one raised.
		/// </summary>
		private bool FilterUpdateIfNoneRecent()
		{
			var ticksSinceLastChange = Environment.TickCount - _filterChangeLastTickCount;
			if (ticksSinceLastChange > FilterChangeDelayMillis)
			{
				string oldFilterText = _filterText;
				if (filterAndHighlightControl.IsFiltered)
				{
					_filterText = filterAndHighlightControl.Text;
				}
				else
				{
					_filterText = null;
				}
				bool filterTextChanged = !Equals(_filterText, oldFilterText);
				if (filterTextChanged || !advancedSearchCombo.CurrentQuery.Equals(_filterQuery))
				{
					_filterQuery = advancedSearchCombo.CurrentQuery.Clone();
					OnQueryUpdated(new QueryEventArgs(advancedSearchCombo.Text, advancedSearchCombo.CurrentQuery, _filterText));
				}
				return true;
			}
			else
			{
				return false;
			}
		}

		private IContainer components;
		private FilterAndHighlightControl filterAndHighlightControl;
		private Timer filterChangeTimer;
		private AdvancedSearchComboBox advancedSearchCombo;
		private Button btnAdvanced;
		private FlowLayoutPanel panelProfile;
		private Label lblProfile;

		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(News2HeaderControl));
			this.panelProfile = new FlowLayoutPanel();
			this.lblProfile = new Label();
			this.advancedSearchCombo = new AdvancedSearchComboBox();
			this.btnAdvanced = new Button();
			this.filterChangeTimer = new Timer(this.components);
			this.filterAndHighlightControl = new FilterAndHighlightControl();
			this.panelProfile.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelProfile
			// 
			resources.ApplyResources(this.panelProfile, "panelProfile");
			this.panelProfile.Controls.Add(this.lblProfile);
			this.panelProfile.Controls.Add(this.advancedSearchCombo);
			this.panelProfile.Controls.Add(this.btnAdvanced);
			this.panelProfile.Name = "panelProfile";
			// 
			// lblProfile
			// 
			resources.ApplyResources(this.lblProfile, "lblProfile");
			this.lblProfile.Name = "lblProfile";
			// 
			// advancedSearchCombo
			// 
			resources.ApplyResources(this.advancedSearchCombo, "advancedSearchCombo");
			this.advancedSearchCombo.DrawMode = DrawMode.OwnerDrawFixed;
			this.advancedSearchCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			this.advancedSearchCombo.FormattingEnabled = true;
			this.advancedSearchCombo.Name = "advancedSearchCombo";
			this.advancedSearchCombo.ShowEmptySearch = true;
			this.advancedSearchCombo.SelectedValueChanged += new EventHandler(this.advancedSearchCombo_SelectedValueChanged);
			// 
			// btnAdvanced
			// 
			resources.ApplyResources(this.btnAdvanced, "btnAdvanced");
			this.btnAdvanced.Name = "btnAdvanced";
			this.btnAdvanced.UseVisualStyleBackColor = true;
			this.btnAdvanced.Click += new EventHandler(this.btnAdvanced_Click);
			// 
			// filterChangeTimer
			// 
			this.filterChangeTimer.Interval = 200;
			this.filterChangeTimer.Tick += new EventHandler(this.FilterUpdateTimer_Tick);
			// 
			// filterAndHighlightControl
			// 
			this.filterAndHighlightControl.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.filterAndHighlightControl, "filterAndHighlightControl");
			this.filterAndHighlightControl.Name = "filterAndHighlightControl";
			this.filterAndHighlightControl.FilterOrHighlightChanged += new EventHandler<HandledEventArgs>(this.FilterAndHighlightControl_FilterOrHighlightChanged);
			// 
			// News2HeaderControl
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.panelProfile);
			this.Controls.Add(this.filterAndHighlightControl);
			this.panelProfile.ResumeLayout(false);
			this.panelProfile.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
