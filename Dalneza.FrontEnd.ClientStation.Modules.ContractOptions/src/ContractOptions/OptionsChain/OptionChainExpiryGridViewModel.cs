/*
 * Grid view model for option chain expiry rows that flags the at-the-money strikes in each
 * top-level group and scrolls windowed groups to them. Each group's child rows wrap
 * OptionChainExpiryModelItem objects. HighlightATMStrikes compares their strikes with the
 * underlying's LastValue, sets AtTheMoney, and raises one Reset change for each group whose flags
 * changed. ScrollToAtTheMoney only reads those flags, so highlighting must run first;
 * ConstructView does this whenever the view is built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ObjectModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.Windowed;

namespace Dalneza.FrontEnd.ClientStation.Modules.ContractOptions.OptionsChain
{
    public class OptionChainExpiryGridViewModel : WindowedObjectViewModel<OptionChainExpiryModelItem>, INotifyPropertyChanged
    {
        private bool _scrollIndicatorEnabled = true;

        public OptionChainExpiryGridViewModel(OptionChainExpiryModelItemAccessor accessor)
            : base(accessor)
        {
        }

        /// <summary>
        /// Unwraps the selected rows into a new list on every read; the cast throws if a selected
        /// row wraps anything other than an expiry item.
        /// </summary>
        public List<OptionChainExpiryModelItem> SelectedModelItems => SelectedRowItems.Select(rowItem => rowItem.WrappedObject).Cast<OptionChainExpiryModelItem>().ToList();

        public bool ScrollIndicatorEnabled
        {
            get => _scrollIndicatorEnabled;
            set
            {
                _scrollIndicatorEnabled = value;
                // Notifies on every set, even when the value is unchanged.
                OnPropertyChanged(ScrollIndicatorEnabledProperty);
            }
        }

        public void HighlightATMStrikes()
        {
            foreach (IGridGroupItem topLevelItem in TopLevelItems)
            {
                HighlightATMStrikes(topLevelItem);
            }
        }

        public void HighlightATMStrikes(OptionChainUnderlyingModelItem underlying)
        {
            foreach (IGridGroupItem group in GetGroupsForUnderlying(underlying))
            {
                HighlightATMStrikes(group);
            }
        }

        public void HighlightATMStrikes(IGridGroupItem group)
        {
            IList<OptionChainExpiryModelItem> expiries = GetExpiryModelItemsForGroup(group);

            if (expiries.Count == 0) return;

            OptionChainUnderlyingModelItem underlyingModelItem = expiries.First().UnderlyingModel;

            // With no last price, or when no strike reaches it, the existing AtTheMoney flags are
            // left as they were rather than cleared.
            if (double.IsNaN(underlyingModelItem.LastValue)) return;

            double atmValue = underlyingModelItem.LastValue;
            OptionChainExpiryModelItem firstAboveATM = expiries.FirstOrDefault(expiry => expiry.Strike >= atmValue);

            if (firstAboveATM == null)
                return;

            int firstAboveATMIndex = expiries.IndexOf(firstAboveATM);
            List<int> atTheMoneyIndices = new List<int>() { firstAboveATMIndex };
            // Strikes 90, 95, 100, 105 in that row order with a last value of 97 mark index 2
            // (100) and index 1 (95). A last value of 100 that AlmostEqual2 judges equal marks
            // index 2 alone. When row 0 is already above the price, index -1 is added and matches
            // no row.
            if (!MathHelper.AlmostEqual2(firstAboveATM.Strike, atmValue, 10))
            {
                atTheMoneyIndices.Add(firstAboveATMIndex - 1);
            }

            bool changes = false;

            for (int expiryIndex = 0; expiryIndex < expiries.Count; expiryIndex++)
            {
                OptionChainExpiryModelItem item = expiries[expiryIndex];
                bool atmHighlight = atTheMoneyIndices.Contains(expiryIndex);

                if (item.AtTheMoney != atmHighlight)
                {
                    item.AtTheMoney = atmHighlight;
                    changes = true;
                }
            }

            // Only real flag changes raise the Reset, so repeating a call with the same price
            // raises no event.
            if (changes)
            {
                OnViewModelChanged(new ViewModelChangedEventArgs(ViewModelChangeType.Reset));
            }
        }

        public void ScrollToAtTheMoney()
        {
            foreach (IWindowedGroupItem topLevelItem in TopLevelItems)
            {
                ScrollGroupToAtTheMoney(topLevelItem);
            }
        }

        public void ScrollGroupToAtTheMoney(OptionChainUnderlyingModelItem underlying)
        {
            foreach (IWindowedGroupItem group in GetGroupsForUnderlying(underlying))
            {
                ScrollGroupToAtTheMoney(group);
            }
        }

        private void ScrollGroupToAtTheMoney(IWindowedGroupItem group)
        {
            IList<OptionChainExpiryModelItem> expiries = GetExpiryModelItemsForGroup(group);
            OptionChainExpiryModelItem firstAtTheMoneyItem = expiries.FirstOrDefault(model => model.AtTheMoney);

            if (firstAtTheMoneyItem != null)
            {
                int firstAtTheMoneyIndex = expiries.IndexOf(firstAtTheMoneyItem);
                int maxFirstIndex = System.Math.Max(0, group.ChildItems.Count - group.WindowSize);
                // Puts the first flagged row just above the window's middle, clamped to the valid
                // range. Example: 20 rows, window 6, flagged index 10 gives max(0, 10 - 3 + 1) =
                // 8, within the limit of 14. Flagged index 18 gives 16, which is clamped to 14.
                group.FirstVisibleIndex = System.Math.Min(maxFirstIndex, System.Math.Max(0, firstAtTheMoneyIndex - group.WindowSize / 2 + 1));
            }
        }

        protected override void ConstructView(Action<OptionChainExpiryModelItem, IGridRowItem> preAddAction)
        {
            // Highlighting runs after the base builds the rows, so a freshly built view already
            // carries the flags that scrolling needs.
            base.ConstructView(preAddAction);
            HighlightATMStrikes();
        }

        private IList<OptionChainExpiryModelItem> GetExpiryModelItemsForGroup(IGridGroupItem group)
        {
            // Keeps the group's row order, which the neighbour index in HighlightATMStrikes relies
            // on; every child must be a row wrapping an expiry item, or the casts throw.
            return group.ChildItems.Cast<IGridRowItem>().Select(row => row.WrappedObject).Cast<OptionChainExpiryModelItem>().ToList();
        }

        private IEnumerable<IWindowedGroupItem> GetGroupsForUnderlying(OptionChainUnderlyingModelItem underlying)
        {
            foreach (IWindowedGroupItem topLevelItem in TopLevelItems)
            {
                // Assumes every top-level group has at least one row; First throws on an empty
                // group.
                IGridRowItem groupFirstExpiryRowItem = topLevelItem.ChildItems.First() as IGridRowItem;
                OptionChainExpiryModelItem modelItem = groupFirstExpiryRowItem.WrappedObject as OptionChainExpiryModelItem;
                // The object casts force a reference comparison, so a different instance with
                // equal data does not match.
                if ((object)modelItem.UnderlyingModel == (object)underlying)
                {
                    yield return topLevelItem;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        public static readonly string ScrollIndicatorEnabledProperty = "ScrollIndicatorEnabled";
    }
}
