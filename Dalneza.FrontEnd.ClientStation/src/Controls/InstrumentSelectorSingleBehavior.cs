#region Using directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Dialogs;

#endregion // Using directives.

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// The single instrument behavior implementation.
    /// </summary>
    public class InstrumentSelectorSingleBehavior : ItemSelectorBehaviourBase,
                                                    IInstrumentSelectorSingleBehavior
    {
        private static ResourceHandler Resources => ClientStation.Resources;
        private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;
        #region private fields

        private readonly IShellAccessor _shellAccessor;
        private IItemSelector       _itemSelector;
        private InstrumentCategory   _instrumentCategory;

        #endregion // private fields


        #region public events

        /// <summary>
        /// Event raised when the list icons are double clicked
        /// </summary>
        public event EventHandler DragImageDoubleClicked;

        #endregion // public events

        #region constructor

        public InstrumentSelectorSingleBehavior(IShellAccessor shellAccessor)
        {
            if (shellAccessor == null)
            {
                throw new ArgumentNullException("shellAccessor");
            }

            _shellAccessor = shellAccessor; }

        #endregion // constructor

        /// <summary>
        /// Force the setting of the new send instrument category
        /// </summary>
        /// <param name="instrumentCategory">The category to set.</param>
        public void ChangeInstrumentCategory(InstrumentCategory instrumentCategory)
        {
            // Only changes the icon shown when there is no current item.
            _instrumentCategory = instrumentCategory;
        }

        /// <summary>
        /// Get the desired width based on its behavior
        /// </summary>
        /// <returns></returns>
        public override int GetDesiredWidth()
        {
            // A fixed width in pixels, independent of content.
            return 400;
        }

        public override void SetOwnerControl(IItemSelector itemSelector)
        {
            if (itemSelector == null)
            {
                throw new ArgumentNullException("itemSelector");
            }

            _itemSelector = itemSelector;
        }
        /// <summary>
        /// Gets the text for Selection.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>The item's text</returns>
        public override string GetItemTextForSelection(object item)
        {
            return _shellAccessor.GetItemText(item); 
        }

        /// <summary>
        /// On request, get the default selected index
        /// </summary>
        /// <typeparam name="T">Auto-resolved Data-Type</typeparam>
        /// <param name="matchString">string to match</param>
        /// <param name="items">AutoSearch elements</param>
        /// <param name="favouritesDividerIndex">Index of sorted list</param>
        /// <returns></returns>
        public override int GetDefaultSelectedItemIndex<T>(string matchString, IList<T> items, int favouritesDividerIndex)
        {
            // Returns the position of the first InstrumentData in the list, or -1 when there is
            // none or the list is empty; matchString and favouritesDividerIndex do not affect the
            // result. For items {header, header, instrument} the result is 2.
            int idx = 0;
            foreach (T item in items)
            {
                var instrument = item as InstrumentData;
                if (instrument == null)
                {
                    // if it is not an instrument then skip.
                    idx++;
                    continue;
                }

                return idx;
            }

            return -1;
        }

        /// <summary>
        /// Get the text to use in the List
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public override string GetItemTextForList(object item)
        {
            InstrumentData instrument = item as InstrumentData;
            // Items that are not valid instruments get null text and are never part of the
            // filtered list.
            if (instrument != null && instrument.IsValid)
            {
                return instrument.Symbol + " - " + instrument.Description;
            }
            return null;
        }

        /// <summary>
        /// Gets the index into the ImageList of the instrument
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public override int GetItemImageIndex(object item)
        {
            return _shellAccessor.GetItemImageIndex(item);
        }

        /// <summary>
        /// gets the image to used in the textbox to indicate the current item
        /// </summary>
        /// <param name="currentItem"></param>
        /// <returns></returns>
        public override int GetCurrentItemImageIndex(object currentItem)
        {
            // With no current item the icon comes from the last category passed to
            // ChangeInstrumentCategory, or the enum's default value if it was never called.
            if (currentItem == null)
            {
                // If current item is null, we still show the drag image for the current instrument category, e.g. Share or Option
                int iconId = UIHelper.GetCategoryIconId(_instrumentCategory);
                int imageIndex = Resources.GetIconIndex(iconId);

                return imageIndex;
            }
            else
            {
                // The cast throws InvalidCastException for a non-null item that is not
                // InstrumentData.
                return UIHelper.GetInstrumentIconIndex((InstrumentData) currentItem);
            }
        }

        /// <summary>
        /// Provides the logic to determine whether to call on the start of the drag and drop
        /// </summary>
        /// <param name="args"></param>
        public override void OnBeforeDragAndDrop(BeforeDragAndDropEventArgs args)
        {
            // The cast throws InvalidCastException if the owner set through SetOwnerControl is not
            // an InstrumentSelectorSingle, and a NullReferenceException follows if no owner was
            // set yet; the same holds in DialogButtonClick and IsPartOfFilteredList.
            var owner = (InstrumentSelectorSingle)_itemSelector;

            IEnumerable<ContractParameters> contractParameters;
            InstrumentData instrument;

            // If the event args was null, create a blank one instead.
            if (args == null)
            {
                // A null args is replaced with an empty DataObject so handlers and the
                // contract-parameter lookup always get a non-null data object.
                IDataObject temp = new DataObject();
                args = new BeforeDragAndDropEventArgs(temp);
            }

            // Handlers run before the instrument is chosen, so setting InstrumentOverride here
            // replaces the selected instrument as the thing dragged.
            InvokeBeforeDragAndDrop(args);

            // If Supplied Data Object != null, extract contract parameters from it before overwriting.
            contractParameters = DragAssist.GetDataObjectContractParameters(args.DataObject);

            // Instrument equals the instrument override provided, or the currently selected one in the control
            instrument = args.InstrumentOverride ?? owner.SelectedInstrumentData;

            // With no override and no selection nothing is dragged, and handlers were still
            // invoked.
            if(instrument != null)
            {
                IDragAssist helper = CreateDragAssistant();
                
                // Add user supplied instrument info.
                helper.Add(instrument.GetPersistData());

                if (contractParameters != null)
                {
                    helper.AddContractParameters(contractParameters);
                }

                DataObject infoToCarry = new DataObject();

                helper.PrepareDataObject(infoToCarry);

                // Drag & Drop only when we have something to drag.
                helper.DoDragDrop(owner, DragDropEffects.Copy | DragDropEffects.Move, infoToCarry);
            }
        }

        /// <summary>
        /// Handling of the show dialog
        /// </summary>
        public override void DialogButtonClick()
        {
            using (var dialog = new InstrumentSelectionForm())
            {
                var owner = (InstrumentSelectorSingle)_itemSelector;

                // Configure the instrument selection dialog that should appear
                dialog.Filter = owner.Filter;
                dialog.InstrumentTypes = owner.InstrumentTypes;
                dialog.DisplayMode = owner.DisplayMode;
                dialog.SelectedInstrumentData = owner.SelectedInstrumentData;
                dialog.StrategyTypes = owner.StrategyTypes;
                // Non-tradable instruments such as indices and underlyings are selectable only
                // when the owner shows a ListView.
                dialog.SupportNonTradableInstruments = owner.DisplayMode == InstrumentDisplayMode.ListView; // Allow select index, underlyings in ListView mode

                // The cue text becomes the title only when it differs from the default instrument
                // cue text, compared ordinally; the check at the next step runs after it, so an
                // explicit DialogTitle on the owner always wins.
                if (!String.IsNullOrEmpty(owner.CueText) && String.CompareOrdinal(owner.CueText, Strings.CueTextInstrument) != 0 )
                {
                    dialog.DialogTitle = owner.CueText;
                }

                if (!String.IsNullOrEmpty(owner.DialogTitle))
                {
                    dialog.DialogTitle = owner.DialogTitle;
                }

                // The owner's selection changes only on OK; on cancel the dialog's selection is
                // discarded and the dialog is disposed by the using block either way.
                if (ShowSelectorDialog(dialog) == DialogResult.OK)
                {
                    owner.InternalSetSelectedInstrumentData(dialog.SelectedInstrumentData);
                }
            }
        }

        /// <summary>
        /// Handles the showing of the dialog
        /// </summary>
        /// <param name="selectorDialog"></param>
        /// <returns></returns>
        protected virtual DialogResult ShowSelectorDialog(InstrumentSelectionForm selectorDialog)
        {
            // Virtual so the modal display can be replaced; the owner must implement IWin32Window
            // or the cast throws.
            return selectorDialog.ShowDialog((IWin32Window)_itemSelector);
        }

        /// <summary>
        /// Virtual so the drag helper can be replaced.
        /// </summary>
        protected virtual IDragAssist CreateDragAssistant()
        {
            return new DragAssist();
        }

        /// <summary>
        /// Handle the double click on the drag image
        /// </summary>
        public override void DragImageDoubleClick()
        {
            // Raised through SafeInvoke with EventArgs.Empty.
            DragImageDoubleClicked.SafeInvoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Checks if this object is a member of the filtered list
        /// </summary>
        /// <param name="item">the item to check</param>
        /// <param name="matchString">the filter criteria</param>
        /// <returns>true when the item is in the filtered list</returns>
        public override bool IsPartOfFilteredList(object item, string matchString)
        {
            InstrumentData instrument = item as InstrumentData;
            if (instrument != null && instrument.IsValid)
            {
                var owner = (InstrumentSelectorSingle)(_itemSelector);
                return owner.IsTextFilterMatch(instrument, matchString);
            }

            return false;
        }
    }
}
