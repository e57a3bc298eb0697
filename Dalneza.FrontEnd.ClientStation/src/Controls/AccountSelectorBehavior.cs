using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	/// <summary>
	/// A comparison object for sorting <see cref="AccountGroup"/> objects.
	/// </summary>
	public class GroupComparer : IComparer<AccountGroup>
	{
		#region IComparer<AccountGroup> Members

		/// <summary>
		/// Compares two <see cref="AccountGroup"/> objects and returns a
		/// value indicating whether one is less than, equal to or greater than the other.
		/// </summary>
		/// <param name="x">The first <see cref="AccountGroup"/> to be compared.</param>
		/// <param name="y">The second <see cref="AccountGroup"/> to be compared.</param>
		/// <returns>
		/// Returns a value less than 0, if x is less than y, 0, if x equals y and 
		/// a value greater than zero if x is greater than y
		/// </returns>
		public int Compare(AccountGroup x, AccountGroup y)
		{
			// Ordering is null first, then AccountGroup.None, then named groups by display name,
			// with AccountGroup.Trial always last.
			if (x == null && y == null)
				return 0;
			if (x == null)
				return -1;
			if (y == null)
				return 1;
			if (x == AccountGroup.None && y == AccountGroup.None)
				return 0;
			if (x == AccountGroup.None)
				return -1;
			if (y == AccountGroup.None)
				return 1;
			if (x == AccountGroup.Trial && y == AccountGroup.Trial)
				return 0;
			// Trial sorts after everything except null and None, which is the reverse of how None
			// is handled above.
			if (x == AccountGroup.Trial)
				return 1;
			if (y == AccountGroup.Trial)
				return -1;

			// The culture-invariant comparison gives the same group order whatever the user's
			// regional settings are.
			return string.Compare(x.GroupDisplayName, y.GroupDisplayName, StringComparison.InvariantCulture);
		}

		#endregion
	}

	/// <summary>
	/// Contains data about the event that is raised before drag and drop starts.
	/// </summary>
	[Serializable]
	public class BeforeDragAndDropEventArgs : System.ComponentModel.CancelEventArgs
	{
		IDataObject data;
		DragDropEffects _effects;
		InstrumentData _instrumentOverride;

		/// <summary>
		/// Initializes a new instance of the <see cref="BeforeDragAndDropEventArgs"/> class.
		/// </summary>
		/// <param name="data">The data object.</param>
		public BeforeDragAndDropEventArgs(IDataObject data)
		{
			this.data = data;
			// The default effect is Move until a handler sets DragDropEffects.
			_effects = DragDropEffects.Move;
		}
		/// <summary>
		/// Gets the data.
		/// </summary>
		/// <value>The data.</value>
		public IDataObject DataObject
		{
			get { return data; }
		}
		/// <summary>
		/// Gets or sets the drag drop effects.
		/// </summary>
		/// <value>The effects.</value>
		public DragDropEffects DragDropEffects
		{
			get { return _effects; }
			set{ _effects = value; }
		}
		/// <summary>
		/// Gets or sets the instrument override.
		/// </summary>
		/// <value>The instrument override.</value>
		public InstrumentData InstrumentOverride
		{
			get{ return _instrumentOverride; }
			set{ _instrumentOverride = value; }
		}
	}

	/// <summary>
	/// Contains size and location properties for rendering a price.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Workitem created for this task")]
	public sealed class PricePartLocations
	{
		/// <summary>
		/// The first portion of the price.
		/// </summary>
		public RectangleF First;
		/// <summary>
		/// The pips portion of the price.
		/// </summary>
		public RectangleF Pips;
		/// <summary>
		/// The decipips portion of the price.
		/// </summary>
		public RectangleF DeciPips;

		/// <summary>
		/// Initializes a new instance of the <see cref="PricePartLocations"/> class.
		/// </summary>
		public PricePartLocations()
		{
			First = new RectangleF();
			Pips = new RectangleF();
			DeciPips = new RectangleF();
		}

		/// <summary>
		/// Gets the union of all the rectangles in this object.
		/// </summary>
		public RectangleF Union
		{
			get
			{
				RectangleF r = RectangleF.Union(First, Pips);
				r = RectangleF.Union (r, DeciPips);
				return r;
			}
		}

		/// <summary>
		/// Adjusts the price rectangles according to the alignment settings.
		/// </summary>
		/// <param name="bounds">
		/// The bounds to use for aligning the price.
		/// </param>
		/// <param name="align">
		/// The alignment.
		/// </param>
		public void Adjust(RectangleF bounds, ContentAlignment align)
		{
			// Each part is moved by the same offset, so the spacing between the price parts is
			// kept while the block as a whole is aligned.
			RectangleF unified = Union;
			RectangleF r = LayoutHelper.GetAlignedRectangle(unified, bounds, align, new Padding(0));
			float xDelta = r.X;
			float yDelta = r.Y;
			// This is the shift from the current union to its aligned spot. For example, a union
			// at X=10 aligned to X=50 moves every part by 40.
			float x = xDelta - unified.X;
			float y = yDelta - unified.Y;

			First.Offset(x, y);
			Pips.Offset (x, y);
			DeciPips.Offset(x, y);
		}

		/// <summary>
		/// Internal method which informs this object of the alignment of the <see cref="Dalneza.FrontEnd.ClientStation.Controls.PriceBlock"/> that
		/// is being rendered.  This is needed so that the pips are offset correctly when the price is aligned to the right..
		/// </summary>
		/// <param name="rectBounds">
		/// The bounds of the total area that will be used when rendering the price.
		/// </param>
		/// <param name="alignment">
		/// The alignment being used.
		/// </param>
		internal void AdjustPips(RectangleF rectBounds, HorizontalAlignment alignment)
		{
			// Only Pips and DeciPips are moved here; First stays where it is, so the pips can sit
			// against the right edge apart from the leading digits.
			RectangleF r = Pips;
			RectangleF inflated = LayoutHelper.GetAlignedRectangle(r, rectBounds, alignment, new Padding(0, 0, 0, 0));
			float deltaX = inflated.X - r.X;
			Pips.Offset(deltaX, 0.0f);
			DeciPips.Offset(deltaX, 0.0f);
		}
	}

	/// <summary>
	/// The behavior for an AccountSelector.
	/// </summary>
	/// <seealso cref="Dalneza.FrontEnd.ClientStation.Controls.ItemSelectorBehaviourBase" />
	public class AccountSelectorBehavior : ItemSelectorBehaviourBase
	{
		private const int NoImageIndex = -1;
		private IAccountSelectorInternal _accountSelector;

		public override void SelectionChanged()
		{
			// The current-item icon is refreshed before listeners are told, so they see the new
			// image.
			_accountSelector.SetCurrentItemImageIndex(GetIconIndexForItem(_accountSelector.SelectedAccount));
			InvokeOnSelectionChanged();
		}

		private int GetIconIndexForItem(object item)
		{
			var a = item as Account;
			// Group rows and non-Account items get no icon (-1).
			if ((a == null) || a.IsGroup)
				return NoImageIndex;
			return UIHelper.GetAccountIconIndex(a);
		}

		#region Overrides of ItemSelectorBehaviourBase

		/// <summary>
		/// Gets a value indicating whether filtering is handled by this object based on <see cref="Dalneza.FrontEnd.ClientStation.Controls.IItemSelectorBehaviour.ApplyFilter(string, System.Collections.Generic.List{System.Object})"/>.
		/// </summary>
		public override bool HandleFilter
		{
			get { return true; }
		}

		/// <summary>
		/// Applies the filter sting.
		/// </summary>
		/// <param name="filter">The filter.</param>
		/// <param name="filteredItems">The list of items to which the items will be added.</param>
		public override int ApplyFilter(string filter, List<object> filteredItems)
		{
			// Group rows are the accounts flagged IsGroup; if there are none the list is flat and
			// a plain per-account filter is enough.
			var groups = _accountSelector.Accounts.Where(a => a.IsGroup).ToList();
			if (!groups.Any())
			{
				filteredItems.AddRange(_accountSelector.Accounts.Where(a => IsPartOfFilteredList(a, filter)));

				return 0;
			}

			// A group that matches the filter keeps every account in that group, even accounts
			// whose own text does not match.
			var remainder = _accountSelector.Accounts.Where(a => !a.IsGroup);
			var groupItems = new HashSet<Account>(groups.Where(a => IsPartOfFilteredList(a, filter)));
			var groupLookup = new HashSet<AccountGroup>(groupItems.Select(a => a.AccountGroup));
			var accountItems = new HashSet<Account>(remainder.Where(a => groupLookup.Contains(a.AccountGroup) ||
																		 IsPartOfFilteredList(a, filter)));

			// An account that matches on its own brings in its group row, so a match is never
			// shown without its heading. For example, filter "EUR" matching one account in an
			// unmatched group "Hedge" adds the "Hedge" row.
			foreach (var account in accountItems)
			{
				if (groupLookup.Contains(account.AccountGroup))
					continue;
				// An account whose group has no group row in the list is still shown, just without
				// a heading.
				var group = groups.FirstOrDefault(a => a.AccountGroup == account.AccountGroup);
				if (group != null)
				{
					groupItems.Add(group);
					groupLookup.Add(account.AccountGroup);
				}
			}

			// The output is rebuilt by walking the source list rather than the hash sets, so the
			// original order of groups and accounts is kept; the sets only decide membership.
			foreach (var account in _accountSelector.Accounts)
			{
				// && binds tighter than ||, so this reads (group row and kept group) or kept
				// account.
				if (account.IsGroup && groupItems.Contains(account) ||
					accountItems.Contains(account))
					filteredItems.Add(account);
			}
			// The return value is always 0 on both paths.
			return 0;
		}

		/// <summary>
		/// Can determine if the item is selectable or not.  Certain items like "Group" entries
		/// could be non-selectable.
		/// </summary>
		/// <param name="item">The item.</param>
		public override bool IsSelectable(object item)
		{
			var account = item as Account;
			if (account == null)
				return false;
			if (account.IsGroup)
			{
				// A group row can be selected only if its group id is valid and the owner selector
				// allows that group; ordinary accounts are always selectable.
				if (!AccountGroup.IsValidGroupId(account.AccountGroup.GroupId) || !_accountSelector.IsGroupSelectable(account))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Gets the item tool tip text for the item which will be selected.
		/// </summary>
		/// <param name="item">The item.</param>
		public override string GetItemToolTipForSelection(object item)
		{
			return GetItemToolTipForList(item);
		}

		public override string GetItemToolTipForList(object item)
		{
			var account = item as Account;
			if (account == null) return string.Empty;

			// Account.None is the "all accounts" entry and is shown in the selector's default base
			// currency, as group rows are.
			if (account == Account.None)
			{
				return string.Format("{0} ({1})", ClientStation.Strings.AllAccountsSelection, _accountSelector.DefaultBaseCurrency);
			}
			else if (account.IsGroup)
			{
				return string.Format("{0} ({1})", GetItemTextForList(item), _accountSelector.DefaultBaseCurrency);
			}
			else if (account.IsSharedAccount)
			{
				if (account.SharingType == AccountSharingType.TFLOOR)
				{
					return string.Format("{0} ({1})", ClientStation.Resources.GetString("Account_Shared_Through_TradingFloorDotCom"),
						account.BaseCurrency);
				}

				return string.Format("{0} ({1})", ClientStation.Strings.AccountShared, account.BaseCurrency);
			}

			// When SelectedClientId is -1 the display name is used; otherwise the raw account id
			// is used. An empty result is returned without the currency suffix.
			string toolTip = (_accountSelector.SelectedClientId == -1) ? account.AccountDisplayName : account.AccountId;
			if (!string.IsNullOrEmpty(toolTip))
				toolTip = string.Format("{0} ({1})", toolTip, account.BaseCurrency);

			return toolTip;
		}

		/// <summary>
		/// Gets the string that appears for this account in a pull-down list.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <exception cref="System.ArgumentNullException">item</exception>
		public override string GetItemTextForList(object item)
		{
			var account = item as Account;
			// Any non-Account item, not only null, throws ArgumentNullException here.
			if (account == null) throw new ArgumentNullException("item");
			return StringHelper.GetString(account);
		}

		/// <summary>
		/// Gets the item image index to use by default when displaying this item.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <exception cref="System.ArgumentNullException">item</exception>
		public override int GetItemImageIndex(object item)
		{
			if (item == null) throw new ArgumentNullException("item");

			return GetIconIndexForItem(item);
		}

		/// <summary>
		/// Gets the item image index to use for the currently selected item.
		/// </summary>
		/// <param name="currentItem">The current item.</param>
		public override int GetCurrentItemImageIndex(object currentItem)
		{
			return GetIconIndexForItem(currentItem);
		}

		/// <summary>
		/// Gets the desired maximum list width.
		/// </summary>
		public override int GetDesiredWidth()
		{
			// This is a fixed width in pixels, whatever the account names are.
			return 400;
		}

		/// <summary>
		/// Gets the item font style.
		/// </summary>
		/// <param name="item">The item.</param>
		public override FontStyle GetItemFontStyle(object item)
		{
			Account account = item as Account;
			if (account == null)
				return FontStyle.Regular;
			return account.IsGroup ? FontStyle.Bold : FontStyle.Regular;
		}

		/// <summary>
		/// Sets the owner control which will call into this IItemSelectorBehaviour implementation.
		/// </summary>
		/// <param name="itemSelector">The item selector.</param>
		/// <exception cref="System.InvalidOperationException">Provided itemselector must be of type AccountSelector.
		/// or
		/// itemSelector</exception>
		public override void SetOwnerControl(IItemSelector itemSelector)
		{
			if (itemSelector == null) throw new ArgumentNullException("itemSelector");
			// The cast goes through object so the as-cast to the concrete AccountSelector compiles
			// from the interface type; any other implementation is rejected.
			AccountSelector accountSelector = (object)itemSelector as AccountSelector;
			if (accountSelector == null)
				throw new InvalidOperationException("Provided itemselector must be of type AccountSelector.");

			_accountSelector = accountSelector;
		}

		/// <summary>
		/// Called before a drag operation is started.
		/// </summary>
		/// <param name="args">The args.</param>
		public override void OnBeforeDragAndDrop(BeforeDragAndDropEventArgs args)
		{
			// An owner, when set, supplies the drag payload; otherwise the selected account is
			// dragged, and with neither there is no drag.
			if (_accountSelector.Owner != null)
			{
				_accountSelector.DoDragDrop(_accountSelector.Owner.GetDragObject());
			}
			else if (_accountSelector.SelectedAccount != null)
			{
				_accountSelector.DoDragDrop(_accountSelector.SelectedAccount);
			}
		}

		/// <summary>
		/// Called when a drag enters the owner's area.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.DragEventArgs"/> instance containing the event data.</param>
		/// <exception cref="System.ArgumentNullException">e</exception>
		public override void OnDragEnter(object sender, DragEventArgs e)
		{
			if (e == null) throw new ArgumentNullException("e");
			// When there is an owner, it alone decides whether the drop is accepted, and none of
			// the local format checks below run.
			if (_accountSelector.Owner != null)
			{
				if (_accountSelector.Owner.AcceptsDragObject(e))
				{
					e.Effect = DragDropEffects.Copy;
					return;
				}
				e.Effect = DragDropEffects.None;
				return;
			}

			// Formats are tried in order: the client-account tuple, then Account, then string id.
			// Only the first format present is checked.
			var clientAccount = e.Data.GetData(typeof(Tuple<Client, Account>)) as Tuple<Client, Account>;
			if (clientAccount != null)
			{
				// A tuple, or an Account, that is not in this selector returns without setting
				// Effect, so the effect already on the event args stays as it was. Only the string
				// branch resets it to None.
				if ((clientAccount.Item2 != null) && (_accountSelector.ContainsAccount(clientAccount.Item2.AccountId)))
				{
					e.Effect = DragDropEffects.Copy;
					return;
				}
			}
			else
			{
				var acc = e.Data.GetData(typeof(Account)) as Account;
				if (acc != null)
				{
					if (_accountSelector.ContainsAccount(acc.AccountId))
					{
						e.Effect = DragDropEffects.Copy;
						return;
					}
				}
				else
				{
					object account = e.Data.GetData(typeof(string));
					// The string id is only accepted if this selector contains it.
					if (_accountSelector.ContainsAccount((string)account))
					{
						e.Effect = DragDropEffects.Copy;
						return;
					}
					e.Effect = DragDropEffects.None;
				}
			}
		}

		/// <summary>
		/// Called when data is dropped in the owner's area.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.DragEventArgs"/> instance containing the event data.</param>
		/// <exception cref="System.ArgumentNullException">e</exception>
		public override void OnDragDrop(object sender, DragEventArgs e)
		{
			if (e == null) throw new ArgumentNullException("e");
			// Drops are only acted on when the effect is Copy or Move, which is what OnDragEnter
			// sets for accepted data.
			if ((e.Effect != DragDropEffects.Copy) && (e.Effect != DragDropEffects.Move))
				return;
			if (_accountSelector.Owner != null)
			{
				_accountSelector.Owner.ApplyDragObject(e);
				return;
			}

			var clientAccount = e.Data.GetData(typeof(Tuple<Client, Account>)) as Tuple<Client, Account>;
			if (clientAccount != null)
			{
				// The tuple's account is applied as is, even when Item2 is null.
				_accountSelector.SetSelectedAccount(clientAccount.Item2);
			}
			else
			{
				var account = e.Data.GetData(typeof(Account)) as Account;
				if (account != null)
				{
					_accountSelector.SetSelectedAccount(account);
				}
				else
				{
					object accountId = e.Data.GetData(typeof(string));
					if (accountId != null)
					{
						((IAccountSelector) _accountSelector).SetSelectedAccountId((string)accountId, false);
					}
				}
			}
		}

		#endregion
	}
}
