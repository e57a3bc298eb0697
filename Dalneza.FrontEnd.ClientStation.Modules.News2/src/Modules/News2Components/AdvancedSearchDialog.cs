using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Modules.News2Components.Events;

namespace Dalneza.FrontEnd.ClientStation.Modules.News2Components
{
	/// <summary>
	/// The advanced search dialog of the news header: the AdvancedSearchControl with OK and Cancel.
	/// It starts from the module's saved searches; on OK the caller takes the chosen query and its
	/// name, and the saved searches as they stand now (GetSettingsForSave). The subscribe link closes
	/// it with Result SubscribeLinkClicked, as OK when the search was saved first.
	/// </summary>
	public class AdvancedSearchDialog : Form
	{
		public enum ASWDialogResult
		{
			None,
			SubscribeLinkClicked
		}

		private readonly AdvancedSearchControl _searchControl;
		private readonly Button _okButton;

		public ASWDialogResult Result { get; private set; }

		public AdvancedSearchDialog(ModuleSettings settings, ReadOnlyCollection<int> newsAccessRights, IShellMethods shell)
		{
			_searchControl = new AdvancedSearchControl { Dock = DockStyle.Fill, NewsAccessRights = newsAccessRights, Shell = shell };
			var persisted = new ModuleSettingsPersistable();
			persisted.SetModuleSettings(settings);
			_searchControl.InitializeState(persisted);
			_searchControl.InstrumentsValidated += SearchControl_InstrumentsValidated;
			_searchControl.SubscribeLinkClicked += SearchControl_SubscribeLinkClicked;

			_okButton = new Button { Text = ClientStation.Strings.UserMessageBoxOK, DialogResult = DialogResult.OK, Dock = DockStyle.Right };
			var cancelButton = new Button { Text = ClientStation.Strings.UserMessageBoxCancel, DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
			var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30, Padding = new Padding(4) };
			buttons.Controls.Add(_okButton);
			buttons.Controls.Add(cancelButton);

			Text = Strings.AdvancedSearch;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(_searchControl.Width, _searchControl.Height + buttons.Height);
			AcceptButton = _okButton;
			CancelButton = cancelButton;
			Controls.Add(_searchControl);
			Controls.Add(buttons);
		}

		/// <summary>The query shown; set it for a search that has no saved name.</summary>
		public News2Query Query
		{
			get { return _searchControl.GetCurrentQuery(); }
			set { _searchControl.SetCurrentQuery(value); }
		}

		/// <summary>The saved search shown, or the unsaved search name when it was changed.</summary>
		public string QueryName
		{
			get { return _searchControl.CurrentQueryName; }
			set { _searchControl.SetCurrentQuery(value); }
		}

		/// <summary>The module settings holding the saved searches as the dialog leaves them.</summary>
		public ModuleSettings GetSettingsForSave()
		{
			var persisted = new ModuleSettingsPersistable();
			_searchControl.PersistState(persisted);
			return persisted.GetModuleSettings();
		}

		private void SearchControl_InstrumentsValidated(object sender, InstrumentsValidatedEventArgs e)
		{
			_okButton.Enabled = e.Result;
		}

		private void SearchControl_SubscribeLinkClicked(object sender, SubscribeLinkClickedEventArgs e)
		{
			Result = ASWDialogResult.SubscribeLinkClicked;
			DialogResult = e.SearchSaved ? DialogResult.OK : DialogResult.Cancel;
		}
	}
}
