using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.UI;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	/// <summary>
	/// The ClientSelector Control.
	/// </summary>
	[DefaultEvent("ClientSelected")]
	[DebuggerDisplay("ClientSelector. Selected Client Id: {SelectedClientId}")]
	public class ClientSelector : ItemSelector
	{
		private static IShell Shell => ClientStation.Shell;
		private static ResourceHandler Resources => ClientStation.Resources;
		private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;
		private IClientInformation _clientInformation;

		private InstrumentTypes _instrumentTypes;
		private bool _enableAllClientsSelection;
		private int _defaultClientId;

		#region Events

		/// <summary>
		/// Gets fired when the selected client has changed.
		/// </summary>
		[Category("Behavior")]
		public event EventHandler ClientSelected;

		#endregion Events

		#region Constructor

		/// <summary>
		/// Constructor.
		/// </summary>
		public ClientSelector()
			: this(new ClientSelectorBehaviour(), new UIControlHelper())
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="itemSelectorBehavior">The behaviour object for the item selector.</param>
		/// <param name="uiControlHelper">A helper for simplifying UI controls declaration.</param>
		public ClientSelector(IItemSelectorBehavior itemSelectorBehavior, IUIControlHelper uiControlHelper)
			: base(itemSelectorBehavior, uiControlHelper, true, null)
		{
			TrimInputText = false;
			ShowItemIcons = true;
			ShowCurrentItemIcon = true;
			ShowDropDownButton = true;

			SetImageList(Resources.Icons);
		}

		#endregion Constructor

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (_clientInformation != null)
			{
				// This runs even when disposing is false.
				_clientInformation.UnsubscribeAll(this);
				_clientInformation = null;
			}

			// The IsDisposed check keeps a repeated Dispose from unsubscribing twice.
			if (disposing && (!IsDisposed) && ItemSelectorBehavior != null)
			{
				ItemSelectorBehavior.OnSelectionChanged -= SelectedClientChanged;
			}

			// Call base class dispose
			base.Dispose(disposing);
		}

		#endregion Dispose

		#region Properties

		/// <summary>
		/// Gets or sets a flag that indicates all clients selection is valid.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(false)]
		[Description("Set to true to enable the selection of all clients in the list.")]
		public bool EnableAllClientsSelection
		{
			get { return _enableAllClientsSelection; }
			set
			{
				_enableAllClientsSelection = value;
				// The list is rebuilt so the all-clients entry appears or disappears immediately.
				UpdateItems();
			}
		}

		/// <summary>
		/// Gets a value indicating whether the all client selection is available.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsAllClientsOptionAvailable { get; private set; }

		/// <summary>
		/// Gets or sets the instrument types used to filter the listed clients.
		/// </summary>
		[Browsable(false)]
		public InstrumentTypes InstrumentTypes
		{
			get { return _instrumentTypes; }
			set
			{
				ChangeInstrumentTypes(value);
			}
		}

		/// <summary>
		/// Gets the selected client.
		/// </summary>
		[Browsable(false)]
		public Client SelectedClient
		{
			get
			{
				// With nothing selected this returns Client.None, never null.
				return GetSelectedItems().Count > 0 ? (Client)GetSelectedItems()[0] : Client.None;
			}
			set
			{
				// The event is raised only when the selection actually changes, or when nothing
				// was selected before.
				if ((GetSelectedItems().Count == 0) || ((Client)GetSelectedItems()[0] != value))
				{
					SetSelectedItems(value);
					InvokeSelectedClientChangedEvent();
				}
			}
		}

		/// <summary>
		/// Gets or sets the selected client id.
		/// </summary>
		public int SelectedClientId
		{
			get
			{
				return SelectedClient.ClientId;
			}
			set
			{
				// An id not in the current items selects Client.None.
				Client selected = GetValidClientById(value);
				SelectedClient = selected;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating if client item/client name
		/// icons will be visible.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(true)]
		public new bool ShowItemIcons
		{
			get
			{
				return base.ShowItemIcons;
			}

			set
			{
				base.ShowItemIcons = value;
			}
		}

		/// <summary>
		/// Indicates that the control will allow whitespaces.
		/// </summary>
		[DefaultValue(false)]
		public new bool TrimInputText
		{
			get { return base.TrimInputText; }
			set { base.TrimInputText = value; }
		}

		/// <summary>
		/// A filter that can be used to control which accounts are available to select.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(null)]
		public Predicate<Account> AccountFilter { get; set; }

		/// <summary>
		/// Gets the platform default base currency.
		/// </summary>
		[Browsable(false)]
		public string DefaultBaseCurrency
		{
			get
			{
				return ((_clientInformation == null) || (_clientInformation.ClientInfo == null))
					? string.Empty
					: _clientInformation.ClientInfo.DefaultBaseCurrency;
			}
		}

		#endregion Properties

		#region Initialization

		/// <summary>
		/// Initializes the selector.
		/// </summary>
		/// <param name="clientInformation">The source of the clients and accounts.</param>
		/// <param name="instrumentTypes">The instrument types used to filter the listed clients.</param>
		/// <param name="defaultClientId">The id of the client to be selected by default (if available in the list of allowed clients)</param>
		public void Initialize(IClientInformation clientInformation, InstrumentTypes instrumentTypes, int defaultClientId)
		{
			if (clientInformation == null)
				throw new ArgumentNullException("clientInformation");

			_clientInformation = clientInformation;
			_defaultClientId = defaultClientId;
			// Dispose removes this handler again.
			ItemSelectorBehavior.OnSelectionChanged += SelectedClientChanged;
			ChangeInstrumentTypes(instrumentTypes, true);
		}

		#endregion Initialization

		/// <summary>
		/// Checks whether the client exists in the item list.
		/// </summary>
		/// <param name="client"></param>
		/// <returns></returns>
		public bool ContainsClient(Client client)
		{
			// Matches by id, not by instance. A null client returns false.
			return client != null && Items.Cast<Client>().Any(c => c.ClientId == client.ClientId);
		}

		/// <summary>
		/// Exposes client selector drag-and-drop functionality.
		/// </summary>
		/// <param name="dragObject"></param>
		public void DoDragDrop(Object dragObject)
		{
			if (dragObject == null)
				throw new ArgumentNullException("dragObject");

			PictureBoxDragIcon.DoDragDrop(dragObject, DragDropEffects.Copy);
		}

		/// <summary>
		/// Inherited.
		/// </summary>
		protected override void UpdateToolTipTexts()
		{
			base.UpdateToolTipTexts();

			// Client.None stands for the all-clients entry, so it only gets a tooltip when that
			// entry is enabled.
			if (SelectedClient == Client.None)
			{
				if (EnableAllClientsSelection)
				{
					string tooltip = string.Format(Strings.TooltipDragStartIcon1, Strings.AllClientsSelection);
					SetCurrentItemImageToolTip(tooltip);
				}
			}
			else
			{
				string tooltip = string.Format(Strings.TooltipDragStartIcon1, SelectedClientId);
				SetCurrentItemImageToolTip(tooltip);
			}
		}

		#region Private methods

		private void ChangeInstrumentTypes(InstrumentTypes instrumentTypes, bool forceRefresh = false)
		{
			// Initialize passes forceRefresh so the list loads even when the new types equal the
			// current ones, for example 0 on both sides.
			if ((_instrumentTypes != instrumentTypes) || forceRefresh)
			{
				_instrumentTypes = instrumentTypes;
				if (_clientInformation != null)
				{
					// The list is rebuilt in the callback, not here.
					_clientInformation.RefreshClients(UpdateItemsOnClientsUpdated, false);
				}
			}
		}

		private void SelectedClientChanged(object sender, EventArgs e)
		{
			InvokeSelectedClientChangedEvent();
			UpdateToolTipTexts();
		}

		#region Updating items

		private void UpdateItems()
		{
			if (_clientInformation == null || _clientInformation.Clients == null)
			{
				IsAllClientsOptionAvailable = false;
				// Without a client source the items are left as they are; only the all-clients
				// flag is cleared.
				return;
			}
			List<Client> newItems = new List<Client>();
			// With no instrument or account filter, clients are taken directly. Otherwise they are
			// derived from matching accounts.
			if (_instrumentTypes == 0 && AccountFilter == null)
			{
				// Using ClientInformation.Clients instead of ClientInformation.ClientTree
				// to avoid adding allocation risen or forbidden clients.
				newItems.AddRange(_clientInformation.Clients);
			}
			else if (_clientInformation.Accounts != null)
			{
				// Several accounts can share a client, hence Distinct. Ids that GetClient cannot
				// resolve are dropped rather than added as null.
				newItems.AddRange(
					_clientInformation.Accounts.
						Where((a, c) =>
							(_instrumentTypes == 0 || ((a.LegalInstrumentTypes & _instrumentTypes) != 0)) &&
							(AccountFilter == null || AccountFilter(a))).
						Select((a, c) => a.ClientId).
						Distinct().
						Where(cId => _clientInformation.GetClient(cId) != null).
						Select((cId, c) => _clientInformation.GetClient(cId)));
			}

			ClientList orderedList = new ClientList(newItems);
			orderedList.Sort(new ClientLevelTypeAndIdComparer());

			// The all-clients entry is only offered when at least two clients remain, and it is
			// inserted after sorting so that it always stays at index 0.
			if (EnableAllClientsSelection && (orderedList.Count > 1))
			{
				orderedList.Insert(0, Client.None);
				IsAllClientsOptionAvailable = true;
			}
			else
			{
				IsAllClientsOptionAvailable = false;
			}

			// This must be read before SetItems replaces the list. The default selection is
			// applied only when the list is filled for the first time, so later refreshes keep the
			// user's choice.
			bool firstTime = Items == null || Items.Count == 0;
			SetItems(orderedList);

			if (firstTime)
			{
				// If the default id is not among the allowed clients, fall back to the all-clients
				// entry or to the connection's own client. An id not in the list resolves to
				// Client.None.
				if (Items.Cast<Client>().All(client => client.ClientId != _defaultClientId))
				{
					if (EnableAllClientsSelection)
						SelectedClientId = -1;
					else
						SelectedClientId = Shell.Connection.ClientId;
				}
				else
				{
					SelectedClientId = _defaultClientId;
				}
			}
		}

		private void UpdateItemsOnClientsUpdated(object sender, EventArgs e)
		{
			UpdateItems();
		}

		#endregion Updating items.

		private void InvokeSelectedClientChangedEvent()
		{
			ClientSelected.SafeInvoke(this, EventArgs.Empty);
		}

		private Client GetValidClientById(int clientId)
		{
			foreach (Client client in Items)
			{
				if (client.ClientId == clientId)
					return client;
			}
			return Client.None;
		}

		#endregion Private methods

		/// <summary>
		///  This comparer sorts clients according to:
		///  - level
		///  - partners first
		///  - client id
		/// </summary>
		public class ClientLevelTypeAndIdComparer : Comparer<Client>
		{
			public override int Compare(Client x, Client y)
			{
				// A null on either side compares as equal and keeps no defined order.
				if (x == null || y == null)
				{
					return 0;
				}
				var masters = x.Level.CompareTo(y.Level);
				if (masters != 0)
				{
					return masters;
				}
				// Arguments are swapped so that partners sort first: bool.CompareTo orders false
				// before true, so a partner y gives 1 and moves x after it.
				var isPartner = y.IsPartner.CompareTo(x.IsPartner);
				if (isPartner != 0)
				{
					return isPartner;
				}
				return x.ClientId.CompareTo(y.ClientId);
			}
		}
	}
}
