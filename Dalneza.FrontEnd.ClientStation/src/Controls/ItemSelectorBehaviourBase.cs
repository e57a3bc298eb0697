/*
 * Supplies default behaviour for an item selector. Derived classes must provide list text, image
 * indices, a desired width and the owning selector, and most other members fall back to these.
 * Selection text and both tooltips end in GetItemTextForList unless overridden. Matching compares
 * that text with a typed string, and the drag, dialog and filter hooks do nothing by default.
 * Selection and drag notifications are raised through the two events.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    public abstract class ItemSelectorBehaviourBase : IItemSelectorBehavior
    {
        public event EventHandler OnSelectionChanged;

        protected const int NoIndex = -1;

        public abstract string GetItemTextForList(object item);

        public virtual void OnBeforeDragAndDrop(BeforeDragAndDropEventArgs args)
        {
        }

        public event System.EventHandler<BeforeDragAndDropEventArgs> BeforeDragAndDrop;

        public virtual void DialogButtonClick()
        {
        }

        public virtual void DragImageDoubleClick()
        {
        }

        public virtual void OnDragEnter(object sender, DragEventArgs e)
        {
        }

        public virtual void OnDragDrop(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// Fallback chain: selection tooltip, then selection text, then list text, so overriding
        /// GetItemTextForList alone changes all three.
        /// </summary>
        public virtual string GetItemToolTipForSelection(object item)
        {
            return GetItemTextForSelection(item);
        }

        public virtual string GetItemTextForSelection(object item)
        {
            return GetItemTextForList(item);
        }

        public virtual string GetItemToolTipForList(object item)
        {
            return GetItemTextForList(item);
        }

        public abstract int GetItemImageIndex(object item);

        public virtual bool IsSelectable(object item)
        {
            return true;
        }

        public virtual FontStyle GetItemFontStyle(object item)
        {
            return FontStyle.Regular;
        }

        /// <summary>
        /// Returns the index of the first perfect match, otherwise the first partial match, then
        /// moves forward past items that IsSelectable rejects. It returns -1 if it runs off the end
        /// or nothing matches. Example: for items Apple, Pineapple, App and the match app, Apple is
        /// only partial, so 0 is remembered; App is perfect, so 2 is returned.
        /// </summary>
        public virtual int GetDefaultSelectedItemIndex<T>(string matchString, IList<T> items, int favouritesDividerIndex)
        {
            int newSelectionIndex = NoIndex;
            int anyMatchIndex = NoIndex;
            // A null or empty match string gives -1 without looking at the items.
            if (!string.IsNullOrEmpty(matchString))
            {
                foreach (T item in items)
                {
                    MatchQuality matchQuality = GetItemMatchQuality(item, matchString);
                    if (matchQuality != MatchQuality.NoMatch)
                    {
                        if (matchQuality == MatchQuality.Perfect)
                        {
                            // IndexOf finds the first equal item, so with duplicates the earlier
                            // copy's index is used.
                            newSelectionIndex = items.IndexOf(item);
                            break;
                        }

                        if (anyMatchIndex == NoIndex)
                        {
                            anyMatchIndex = items.IndexOf(item);
                        }
                    }
                }
            }

            if (newSelectionIndex == NoIndex && anyMatchIndex != NoIndex)
            {
                newSelectionIndex = anyMatchIndex;
            }

            if (newSelectionIndex != NoIndex)
            {
                // Only later items are tried; an unselectable match is never replaced by an item
                // before it.
                while (!IsSelectable(items[newSelectionIndex]))
                {
                    newSelectionIndex++;
                    if (newSelectionIndex >= items.Count)
                    {
                        return NoIndex;
                    }
                }
            }

            return newSelectionIndex;
        }

        public virtual void SelectionChanged()
        {
            InvokeOnSelectionChanged();
        }

        protected void InvokeOnSelectionChanged()
        {
            OnSelectionChanged.SafeInvoke(this, EventArgs.Empty);
        }

        protected void InvokeBeforeDragAndDrop(BeforeDragAndDropEventArgs e)
        {
            BeforeDragAndDrop.SafeInvoke(this, e);
        }

        /// <summary>
        /// Comparison is case-insensitive in the current culture. Equal text is Perfect, text
        /// containing the match anywhere is Partial, and empty item text never matches. For the
        /// match ap, Apple is Partial and AP is Perfect.
        /// </summary>
        public virtual MatchQuality GetItemMatchQuality(object item, string matchString)
        {
            string itemText = GetItemTextForList(item);

            if (string.IsNullOrEmpty(itemText))
            {
                return MatchQuality.NoMatch;
            }

            int index = itemText.IndexOf(matchString, StringComparison.CurrentCultureIgnoreCase);
            if (index == 0 && itemText.Length == matchString.Length)
            {
                return MatchQuality.Perfect;
            }

            if (index < 0)
            {
                return MatchQuality.NoMatch;
            }

            return MatchQuality.Partial;
        }

        /// <summary>
        /// True exactly when the base GetItemMatchQuality would not return NoMatch for the same
        /// item and string.
        /// </summary>
        public virtual bool IsPartOfFilteredList(object item, string matchString)
        {
            string itemText = GetItemTextForList(item);
            return !string.IsNullOrEmpty(itemText) && itemText.IndexOf(matchString, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        public abstract int GetCurrentItemImageIndex(object currentItem);

        public abstract int GetDesiredWidth();

        public abstract void SetOwnerControl(IItemSelector itemSelector);

        /// <summary>
        /// Both filter members are inert here: HandleFilter reports false, and ApplyFilter leaves
        /// the list untouched and returns 0.
        /// </summary>
        public virtual bool HandleFilter
        {
            get
            {
                return false;
            }
        }

        public virtual int ApplyFilter(string filter, List<object> filteredItems)
        {
            return 0;
        }
    }
}
