/*
 * Connects an item selector's input control to a list-view drop-down that it obtains from the
 * service locator, and passes the drop-down's events back to the controller.
 * InitializeDropDownHandler must run before ActivateDropDownHandler or TextInputChanged, because
 * both use the handler it creates. The handler calls CreateDropDown as its factory, and that
 * method subscribes to the new drop-down's close and selection events. ListViewDropDownClosed
 * removes those subscriptions and clears the stored drop-down, so _listViewDropDown stays non-null
 * from creation until the close event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	public class ItemSelectorDropDownHandler : IItemSelectorDropDownHandler, IDisposable
	{
		#region fields

		private readonly IItemSelectorController _itemSelectorController;
		private readonly IItemSelectorBehavior _itemSelectorBehavior;
		private readonly IServiceLocator _serviceLocator;
		/// <summary>
		/// Stays null until InitializeDropDownHandler runs; after that the same handler is kept and
		/// reused.
		/// </summary>
		private IDropDownHandler _dropDownHandler;
		/// <summary>
		/// TextInputChanged treats null here as "no drop-down open" and activates the handler to
		/// open one.
		/// </summary>
		private IItemSelectorListViewDropDown _listViewDropDown;
		/// <summary>
		/// May be null; it is passed to every drop-down, which sorts filtered items only when a
		/// comparer is given.
		/// </summary>
		private readonly IComparer<object> _itemsComparer;
		private bool _isDropDownHandlerInitialized;

		#endregion

		#region constructor

		public ItemSelectorDropDownHandler(IItemSelectorController itemSelectorController, IItemSelectorBehavior itemSelectorBehavior, IServiceLocator serviceLocator, IComparer<object> itemsComparer)
		{
			if (itemSelectorController == null)
			{
				throw new ArgumentNullException("itemSelectorController");
			}
			if (itemSelectorBehavior == null)
			{
				throw new ArgumentNullException("itemSelectorBehavior");
			}
			if (serviceLocator == null)
			{
				throw new ArgumentNullException("serviceLocator");
			}

			_itemSelectorController = itemSelectorController;
			_itemSelectorBehavior = itemSelectorBehavior;
			_serviceLocator = serviceLocator;
			_itemsComparer = itemsComparer;
		}

		#endregion

		#region public methods

		/// <summary>
		/// The setup runs once: a later call with other controls is ignored because the handler
		/// already exists. The keys forwarded are the same ones that
		/// ItemSelectorListViewDropDown.KeysFromMaster handles.
		/// </summary>
		public void InitializeDropDownHandler(Control inputControl, Control positionControl)
		{
			if (_dropDownHandler == null)
			{
				_dropDownHandler = _serviceLocator.Get<IDropDownHandler>();
				_dropDownHandler.ActivateOnKeyboard = true;
				_dropDownHandler.CaptureAcceptButton = true;
				_dropDownHandler.InputControlHasFocus = true;
				_dropDownHandler.PassOnKeys.Clear();
				_dropDownHandler.PassOnKeys.Add(Keys.Down);
				_dropDownHandler.PassOnKeys.Add(Keys.Up);
				_dropDownHandler.PassOnKeys.Add(Keys.PageDown);
				_dropDownHandler.PassOnKeys.Add(Keys.PageUp);
				_dropDownHandler.PassOnKeys.Add(Keys.Enter);
				_dropDownHandler.PassOnKeys.Add(Keys.Home | Keys.Control);
				_dropDownHandler.PassOnKeys.Add(Keys.End | Keys.Control);
				_dropDownHandler.MakePals(inputControl, positionControl, CreateDropDown);

				_isDropDownHandlerInitialized = true;
			}
		}

		/// <summary>
		/// When SelectOnKeyboardNavigation is on, each highlight change in the open list is
		/// committed at once, not just when the list closes. The text box is rewritten only while
		/// the user is not typing, so navigation does not overwrite typed text.
		/// </summary>
		public void ListViewDropDownSelectedItemChanged(object sender, EventArgs e)
		{
			if (_itemSelectorController.SelectOnKeyboardNavigation)
			{
				bool canEndSelection = false;
				var dropDown = sender as IItemSelectorListViewDropDown;
				if (dropDown != null)
				{
					if (dropDown.SelectedItem != null)
					{
						_itemSelectorController.SetSelectedItems(dropDown.SelectedItem);
						canEndSelection = true;
					}
				}
				if (!_itemSelectorController.UserTypingText)
				{
					_itemSelectorController.SetInputTextBoxText();
				}
				if (canEndSelection)
				{
					_itemSelectorController.SetNewItemSelection();
				}
			}
		}

		/// <summary>
		/// The sender must be an IItemSelectorListViewDropDown, or the cast throws. The selection
		/// counts as changed only when the reason is Selected, an item is highlighted, and
		/// SetSelectedItems returns true. On Cancelled the text box is still rewritten from the
		/// controller's current selection. The drop-down button is re-enabled in every case.
		/// </summary>
		public void ListViewDropDownClosed(object sender, DropDownClosedEventArgs e)
		{
			if (sender == null)
			{
				throw new ArgumentNullException("sender");
			}
			if (e == null)
			{
				throw new ArgumentNullException("e");
			}

			bool hasSelectionChanged = false;
			var dropDown = (IItemSelectorListViewDropDown)sender;
			dropDown.DropDownClosed -= ListViewDropDownClosed;
			dropDown.SelectedItemChanged -= ListViewDropDownSelectedItemChanged;
			_listViewDropDown = null;
			if ((e.Reason == DropDownCloseReason.Selected))
			{
				if ((dropDown.SelectedItem != null) && _itemSelectorController.SetSelectedItems(dropDown.SelectedItem))
				{
					hasSelectionChanged = true;
				}
			}
			_itemSelectorController.EnableDropDownButton(true);
			if (hasSelectionChanged || (e.Reason == DropDownCloseReason.Cancelled))
			{
				_itemSelectorController.SetInputTextBoxText();
			}
			if (hasSelectionChanged)
			{
				_itemSelectorController.SetNewItemSelection();
			}
		}

		/// <summary>
		/// If an earlier drop-down is still alive, it is disposed before the new one replaces it.
		/// Initialize fills and sizes the new list before the handler shows it.
		/// </summary>
		protected internal IDropDownBase CreateDropDown()
		{
			if ((_listViewDropDown != null) && !_listViewDropDown.IsDisposed)
			{
				_listViewDropDown.Dispose();
			}

			_listViewDropDown = _serviceLocator.Get<IItemSelectorListViewDropDown>();
			_listViewDropDown.Initialize(_itemSelectorController, _itemSelectorBehavior, _itemsComparer);
			_listViewDropDown.DropDownClosed += ListViewDropDownClosed;
			_listViewDropDown.SelectedItemChanged += ListViewDropDownSelectedItemChanged;

			return _listViewDropDown as IDropDownBase;
		}

		public void ActivateDropDownHandler()
		{
			_dropDownHandler.Activate();
		}

		/// <summary>
		/// With no drop-down open, one is opened unless selection of no item is enabled and the
		/// text is empty. For example, clearing the box with EnableSelectionOfNoItem true leaves
		/// the list closed. The second check is not an else, so a drop-down created during Activate
		/// gets the text filter right away.
		/// </summary>
		public void TextInputChanged(string newText)
		{
			if ((_listViewDropDown == null))
			{
				if (!_itemSelectorController.EnableSelectionOfNoItem || !string.IsNullOrEmpty(newText))
				{
					_dropDownHandler.Activate();
				}
			}
			if (_listViewDropDown != null)
			{
				_listViewDropDown.ApplyTextFilter(newText);
			}
		}

		#endregion

		#region IDisposable

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Only the drop-down handler is disposed here; an open list-view drop-down is not.
		/// </summary>
		public void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_dropDownHandler != null)
				{
					((IDisposable)_dropDownHandler).Dispose();
				}
			}
		}

		#endregion

		#region IItemSelectorDropDownHandler members

		/// <summary>
		/// Set once, when the handler is created, and never reset, not even by Dispose.
		/// </summary>
		public bool IsDropDownHandlerInitialized {get{return _isDropDownHandlerInitialized;}}

		#endregion
	}
}
