/*
 * Shows a list of IStateItem objects with check boxes and copies each handled check change into
 * the item's own CheckState. After Initialise the rows are plain. After
 * InitialiseWithSelectAllOptions, row 0 is a text select-all entry, and while it is checked every
 * item row shows Indeterminate instead of its own state. The ItemCheck handler keeps both views in
 * step, and _suppressItemCheckHandling makes it ignore the events that list filling and its own
 * SetItemChecked calls raise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// Summary description for CheckedListBoxSelectAll.
    /// </summary>
    public class CheckedListBoxSelectAll : UserControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        private CheckedListBox _checkedListBox;
        /// <summary>
        /// True when row 0 is the select-all entry, which moves every item row to index 1 and up.
        /// </summary>
        private bool _displayAllItemsCheckbox = false;
        private bool _allItemsSelected = false;
        private bool _suppressItemCheckHandling = false;
        private string _selectAllOptionText = null;

        /// <summary>
        /// This is the text of the select-all row. It is read only by
        /// InitialiseWithSelectAllOptions, so it must be set before that call.
        /// </summary>
        public string SelectAllOptionText
        {
            get { return _selectAllOptionText; }
            set { _selectAllOptionText = value; }
        }

        public bool AllItemsSelected
        {
            get
            {
                return this._allItemsSelected;
            }
        }

        /// <summary>
        /// The list reflects each item's stored CheckState, not the row's displayed state. In the
        /// all-selected view, only items whose own CheckState is true are listed; AllItemsSelected
        /// tells whether select-all is checked.
        /// </summary>
        public List<IStateItem> CheckedItems
        {
            get
            {
                return GetCheckedItems<IStateItem>();
            }
        }

        public List<IStateItem> Items
        {
            get
            {
                List<IStateItem> items = new List<IStateItem>();
                if (this._checkedListBox.Items != null)
                {
                    foreach (object item in this._checkedListBox.Items)
                    {
                        // The select-all row is a string, so this filter leaves only the item
                        // rows.
                        if (item is IStateItem)
                        {
                            items.Add((IStateItem)item);
                        }

                    }
                }
                return items;
            }
        }

        public List<T> GetCheckedItems<T>() where T : IStateItem
        {
            List<T> items = new List<T>();
            if (this._checkedListBox.Items != null)
            {
                foreach (object item in this._checkedListBox.Items)
                {
                    if ((item is IStateItem) && ((IStateItem)item).CheckState)
                    {
                        // Each checked IStateItem row must be a T, or the cast throws
                        // InvalidCastException.
                        items.Add((T)item);
                    }

                }
            }
            return items;
        }


        public List<T> GetItems<T>() where T : IStateItem
        {
            List<T> items = new List<T>();
            foreach (IStateItem item in this.Items)
            {
                items.Add((T)item);
            }
            return items;
        }


        public CheckedListBoxSelectAll()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        public void Initialise<T>(List<T> items) where T : IStateItem
        {
            // In plain mode, rows take each item's own CheckState, and any ItemCheck raised while
            // filling is ignored.
            this._displayAllItemsCheckbox = false;
            this._suppressItemCheckHandling = true;
            this._allItemsSelected = false;

            this._checkedListBox.Items.Clear();
            this.PopulateList<T>(items);
            this._suppressItemCheckHandling = false;
        }

        public void InitialiseWithSelectAllOptions<T>(List<T> items, bool allItemsSelected) where T : IStateItem
        {
            this._displayAllItemsCheckbox = true;
            this._suppressItemCheckHandling = true;
            this._allItemsSelected = allItemsSelected;

            this._checkedListBox.Items.Clear();
            // Row 0 gets the select-all text, checked to match allItemsSelected, and PopulateList
            // then adds the items from index 1.
            this._checkedListBox.Items.Add(this._selectAllOptionText, this._allItemsSelected);
            this.PopulateList<T>(items);
            this._suppressItemCheckHandling = false;
        }

        private void PopulateList<T>(List<T> items) where T : IStateItem
        {
            if (items != null)
            {
                foreach (T pood in items)
                {
                    IStateItem newItem = (IStateItem)pood;
                    // When everything is selected, rows show Indeterminate and the items' own
                    // CheckState values are left as they are.
                    if (this._allItemsSelected)
                    {
                        this._checkedListBox.Items.Add(newItem, CheckState.Indeterminate);
                    }
                    else
                    {
                        this._checkedListBox.Items.Add(newItem, newItem.CheckState);
                    }
                }
            }
        }

        private void ItemCheckHandler(ItemCheckEventArgs e)
        {
            this._suppressItemCheckHandling = true;
            // Indeterminate and Unchecked both store false; only Checked stores true.
            if ((e.Index >= 0) && (this._checkedListBox.Items[e.Index] is IStateItem))
            {
                ((IStateItem)this._checkedListBox.Items[e.Index]).CheckState = (e.NewValue == CheckState.Checked);
            }

            this._suppressItemCheckHandling = false;
        }

        private void SelectAllItemCheckHandler(ItemCheckEventArgs e)
        {
            this._suppressItemCheckHandling = true;

            // If "Select All" if being checked.
            if (e.Index == 0)
            {
                // Checking select-all turns every item row Indeterminate. Unchecking it shows each
                // item's stored state again; for example, items A true and B false go back to
                // checked and unchecked.
                this._allItemsSelected = (e.NewValue == CheckState.Checked);
                for (int i = 1; i < this._checkedListBox.Items.Count; i++)
                {
                    if (_allItemsSelected)
                    {
                        this._checkedListBox.SetItemCheckState(i, CheckState.Indeterminate);
                    }
                    else
                    {
                        IStateItem item = this._checkedListBox.Items[i] as IStateItem;
                        this._checkedListBox.SetItemChecked(i, (item.CheckState == true));
                    }
                }
            }
            else
            {
                // Handle the selection of individual items.
                IStateItem itemChecked = this._checkedListBox.Items[e.Index] as IStateItem;
                // The clicked item stores its new state before other rows change, so
                // GetCheckedItems below already counts it.
                itemChecked.CheckState = (e.NewValue == CheckState.Checked);

                // If currently all items are selected, then indicate all items are no longer selected
                // and select all other items other than the current one.
                if (this._allItemsSelected)
                {
                    // Clicking an item leaves the all-selected view: every other item becomes true
                    // and checked, and the clicked one becomes false and unchecked. With three
                    // items and row 2 clicked, rows 1 and 3 end checked and row 2 ends unchecked.
                    this._allItemsSelected = false;
                    this._checkedListBox.SetItemChecked(0, false);
                    for (int i = 1; i < this._checkedListBox.Items.Count; i++)
                    {
                        IStateItem item = this._checkedListBox.Items[i] as IStateItem;
                        // Set state of item being deselected.
                        if (i == e.Index)
                        {
                            // The clicked row is set through e.NewValue rather than
                            // SetItemChecked, because the list applies NewValue after this handler
                            // returns.
                            e.NewValue = CheckState.Unchecked;
                            item.CheckState = false;
                        }
                        else
                        {
                            item.CheckState = true;
                            this._checkedListBox.SetItemChecked(i, true);
                        }
                    }
                }
                else
                {
                    // Get all of the checked items and see if all the list items (excluding the select all) are now checked.
                    List<IStateItem> checkedItems = this.GetCheckedItems<IStateItem>();
                    // The count excludes the select-all row. With four items the list has five
                    // rows, so four checked items switch to the all-selected view, and every item
                    // row shows Indeterminate.
                    if (checkedItems.Count == (this._checkedListBox.Items.Count - 1))
                    {
                        this._allItemsSelected = true;
                        this._checkedListBox.SetItemChecked(0, true);
                        for (int i = 1; i < this._checkedListBox.Items.Count; i++)
                        {
                            if (i == e.Index)
                            {
                                e.NewValue = CheckState.Indeterminate;
                            }
                            else
                            {
                                this._checkedListBox.SetItemCheckState(i, CheckState.Indeterminate);
                            }
                        }
                    }
                }
            }

            this._suppressItemCheckHandling = false;
        }

        private void CheckedListBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (this._suppressItemCheckHandling)
            {
                return;
            }
            // In plain mode only the clicked item's state is stored.
            if (this._displayAllItemsCheckbox)
            {
                this.SelectAllItemCheckHandler(e);
            }
            else
            {
                this.ItemCheckHandler(e);
            }
        }


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._checkedListBox = new System.Windows.Forms.CheckedListBox();
            this.SuspendLayout();
            // 
            // _checkedListBox
            // 
            this._checkedListBox.CheckOnClick = true;
            this._checkedListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._checkedListBox.FormattingEnabled = true;
            this._checkedListBox.Location = new System.Drawing.Point(0, 0);
            this._checkedListBox.Name = "_checkedListBox";
            this._checkedListBox.Size = new System.Drawing.Size(150, 139);
            this._checkedListBox.TabIndex = 0;
            this._checkedListBox.ItemCheck += CheckedListBox_ItemCheck;
            // 
            // CheckedListBoxSelectAll
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._checkedListBox);
            this.Name = "CheckedListBoxSelectAll";
            this.ResumeLayout(false);
        }

        #endregion

        public interface IStateItem
        {
            /// <summary>
            /// This is the item's own selection state. The list reads it when filling rows and
            /// writes it on each handled check change.
            /// </summary>
            bool CheckState { get; set; }
        }
    }
}
