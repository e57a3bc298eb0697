/*
 * Holds the item list and the current selection for an item selector, and passes dropdown and
 * display calls on to collaborators. The constructor registers DropDownHandler and
 * ItemSelectorListViewDropDown in a service locator, creates the dropdown handler with this
 * controller, and resets the items, the selection and the edit mode. SetItems stores a copy of the
 * items and reapplies the current selection to it. SetSelectedItems matches each requested item
 * against Items, using the comparer or Equals, keeps only those that IsSelectable allows and
 * raises SelectedItemsChanged. In EditMode, requested items are taken as given without matching.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public class ItemSelectorController : IItemSelectorController, IDisposable
    {
        private readonly IItemSelectorBehavior _itemSelectorBehavior;
        private readonly IItemSelector _itemSelectorControl;
        /// <summary>
        /// May be null. Then FindItemInList falls back to Equals, and the single-item path in
        /// SetSelectedItems skips the comparer checks.
        /// </summary>
        private readonly IComparer<object> _itemsComparer;
        private readonly IItemSelectorDropDownHandler _itemSelectorDropDownHandler;
        public event EventHandler SelectedItemsChanged;

        public ItemSelectorController(IItemSelectorBehavior itemSelectorBehavior, IItemSelector itemSelectorControl, IComparer<object> itemsComparer)
        {
            if (itemSelectorBehavior == null)
            {
                throw new ArgumentNullException("itemSelectorBehavior");
            }
            if (itemSelectorControl == null)
            {
                throw new ArgumentNullException("itemSelectorControl");
            }

            // initialize dropdown for services, using created listview
            ItemSelectorServiceLocator serviceLocator = new ItemSelectorServiceLocator();
            serviceLocator.Register<IDropDownHandler, DropDownHandler>();
            serviceLocator.Register<IItemSelectorListViewDropDown, ItemSelectorListViewDropDown>();

            _itemSelectorDropDownHandler = new ItemSelectorDropDownHandler(this, itemSelectorBehavior, serviceLocator, itemsComparer);

            // SetItems finds SelectedItems still null and skips reselection, and
            // SetSelectedItems(null) takes the clearing branch, so neither reads
            // _itemSelectorBehavior, which is assigned below.
            SetItems(new List<object>());
            SetSelectedItems(null);
            SetEditMode(false);

            _itemSelectorControl = itemSelectorControl;
            _itemsComparer = itemsComparer;
            _itemSelectorBehavior = itemSelectorBehavior;

            // By default, TextInputChanged trims the text before passing it on.
            TrimInputText = true;
        }

        /// <summary> This is used by the item selector than has images set.</summary>
        public bool SelectOnKeyboardNavigation { get; set; }

        /// <summary> The option to show the item icons if there are item images set and the parent item selector's drop down is open(supports the image list).</summary>
        public bool ShowItemIcons { get; set; }

        public bool UserTypingText { get; set; }
        public bool EnableSelectionOfNoItem { get; set; }
        public ImageList ImageList { get; set; }
        public bool TrimInputText { get; set; }
        public ReadOnlyCollection<object> Items { get; private set; }
        public ReadOnlyCollection<object> SelectedItems { get; private set; }
        public bool EditMode { get; private set; }

        /// <summary>
        /// Number of items which are favorites.
        /// The items should be sorted in a manner that the favorite items are the first in the list.
        /// </summary>
        public int FavoriteItemCount { get; private set; }

        public void Dispose()
        {
            Dispose(true);
        }

        public void Dispose(bool managed)
        {
            // Drops the ImageList reference without disposing it. The dropdown handler must
            // implement IDisposable, or the cast throws.
            if (managed)
            {
                ImageList = null;
                ((IDisposable)_itemSelectorDropDownHandler).Dispose();
            }
        }

        public Image GetImage(int index)
        {
            // With no list or an index out of range the result is null. For example, with 3
            // images, index 3 or -1 gives null.
            if ( (ImageList != null) && (index < ImageList.Images.Count)  &&  (index >= 0) )
            {
                return ImageList.Images[index];
            }
            return null;
        }

        public void SetEditMode(bool editMode)
        {
            EditMode = editMode;
        }

        public void SetItems(IEnumerable<object> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            // Copies the sequence so later changes to the caller's source do not alter Items.
            var itemsCopy = new List<object>();
            itemsCopy.AddRange(items);
            
            Items = new ReadOnlyCollection<object>(itemsCopy);

            // Rematches the old selection against the new list. If an old item is missing outside
            // EditMode, the exception is swallowed and SelectedItems keeps its previous contents.
            if (SelectedItems != null && SelectedItems.Count > 0)
            {
                try
                {
                    SetSelectedItems(SelectedItems);
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        /// <summary>
        /// Returns the list's own element rather than selectee, so callers hold the reference
        /// stored in the list. The result is null for a null selectee or a null or empty list.
        /// </summary>
        private object FindItemInList(object selectee, ICollection<object> list)
        {
            if (selectee == null || list == null || list.Count == 0)
            {
                return null;
            }
            
            if (_itemsComparer != null)
            {
                return list.FirstOrDefault(item => (_itemsComparer.Compare(item, selectee) == 0));
            }
            return list.FirstOrDefault(i => i.Equals(selectee));
        }

        public bool IsItemSelected(object selectee)
        {
            // Uses the same matching as the selection code, so a distinct object that compares
            // equal counts as selected.
            return FindItemInList(selectee, SelectedItems) != null;
        }

        public bool SetSelectedItems(object selectee)
        {
            var list = new List<object>();

            // On null just clear the collection
            if (selectee == null)
            {
                SelectedItems = new ReadOnlyCollection<object>(list);
                InvokeSelectedItemsChanged();
                return true;
            }

            bool signalSelection = false;

            // select items from collection    
            if (selectee is System.Collections.IEnumerable && !(selectee is string))
            {
                var selectees = (System.Collections.IEnumerable)selectee;
                // The collection path always commits. An empty collection, or one whose items are
                // all unselectable, clears the selection, raises the event and returns true.
                signalSelection = true;
                foreach (object item in selectees)
                {
                    if (EditMode)
                    {
                        list.Add(item);
                    }
                    else
                    {
                        object found = FindItemInList(item, Items);
                        
                        if (found == null)
                        {
                            // Throws midway through the collection, before the assignment at the
                            // end, so SelectedItems stays unchanged.
                            throw new InvalidOperationException("Item not in Items collection.");
                        }

                        if (_itemSelectorBehavior.IsSelectable(found))
                        {
                            list.Add(found);
                        }
                    }
                }
            }
            else // if the selected is not a collection just add one item in the list
            {
                if (EditMode)
                {
                    list.Add(selectee);
                }
                else
                {
                    // MAINT-4395: grab a "reference" to the same item in the internal
                    // collection:
                    selectee = FindItemInList(selectee, Items);
                    if (selectee != null)
                    {                        
                        if (_itemsComparer != null)
                        {
                            var pattern = _itemsComparer as IComparerWithPattern;
                            if (pattern != null)
                            {
                                // A comparer that also implements IComparerWithPattern has its
                                // Pattern cleared before the Compare calls below.
                                pattern.Pattern = string.Empty;
                            }

                            if (_itemSelectorBehavior.IsSelectable(selectee))
                            {
                                // If no selectable item in Items compares equal, nothing is added,
                                // but signalSelection is still set below, so the selection is
                                // cleared.
                                if(Items.Where(i => _itemSelectorBehavior.IsSelectable(i)).Any(item => (_itemsComparer.Compare(item, selectee) == 0)))
                                {           
                                    // assign the item in the collection so they're the same references
                                    // if they're the same, comparison of selection and final
                                    // destination item are easy for further checks
                                    list.Add(selectee);
                                }
                                signalSelection = true;
                            }
                        }
                        else
                        {
                            if (_itemSelectorBehavior.IsSelectable(selectee))
                            {
                                list.Add(selectee);
                                signalSelection = true;
                            }
                        }
                    }
                }
            }

            // The non-short-circuit | evaluates both sides. It commits when the list has items, as
            // in EditMode with a single item, or when a path above has set signalSelection.
            if ((list.Any()) | signalSelection)
            {
                SelectedItems = new ReadOnlyCollection<object>(list);
                InvokeSelectedItemsChanged();
                return true;
            }
            
            // False means nothing matched. SelectedItems is left as it was and no event is raised.
            return false;
        }

        public void SetFavoriteItemCount(int favoriteItemCount)
        {
            // Zero is allowed, and the count is not checked against Items.Count.
            if (favoriteItemCount < 0)
            {
                throw new ArgumentOutOfRangeException("favoriteItemCount", favoriteItemCount, "Value must be greater or equal to zero.");
            }

            FavoriteItemCount = favoriteItemCount;
        }

        public void ActivateDropDownHandler()
        {
            _itemSelectorDropDownHandler.ActivateDropDownHandler();
        }

        public void TextInputChanged(string newText)
        {
            // When TrimInputText is set (the default), " abc " is passed on as "abc".
            _itemSelectorDropDownHandler.TextInputChanged(TrimInputText ? newText.Trim() : newText);
        }

        public void InitializeDropDownHandler(Control inputControl, Control positionControl)
        {
            _itemSelectorDropDownHandler.InitializeDropDownHandler(inputControl, positionControl);
        }

        public int GetSelectorControlWidth()
        {
            // Reads the width of the IItemSelector given to the constructor.
            return _itemSelectorControl.Width;
        }

        public void SetInputTextBoxText()
        {
            _itemSelectorControl.SetInputTextBoxText();
        }

        public void EnableDropDownButton(bool enablebutton)
        {
            _itemSelectorControl.EnableDropDownButton(enablebutton);
        }

        public void SetNewItemSelection()
        {
            _itemSelectorControl.SetNewItemSelection();
        }

        private void InvokeSelectedItemsChanged()
        {
            SelectedItemsChanged.SafeInvoke(this, EventArgs.Empty);
        }

        public bool IsDropDownHandlerInitialized
        {
            get
            {
                return _itemSelectorDropDownHandler.IsDropDownHandlerInitialized;
            }
        }
}
}
