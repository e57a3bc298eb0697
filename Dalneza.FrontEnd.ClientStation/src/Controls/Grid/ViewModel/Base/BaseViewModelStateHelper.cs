/*
 * Counts nested suppress requests for a view model, so that each flag changes only when its
 * counter leaves or returns to zero. Every true call needs a matching false call. The three
 * switches are independent of each other, and all of them write straight to the view model given
 * at construction.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Base
{
    public class BaseViewModelStateHelper<TModelType> : IGridViewModelStateHelper
    {
        /// <summary>
        /// Each counter holds how many true calls are still unmatched by a false call; zero means
        /// the flag is back in its normal state.
        /// </summary>
        private int _suppressRaisedEventsCount = 0;
        private int _suppressDisplayListConstructionCount = 0;
        private int _suppressAutoResortRegroupAndRefilter = 0;

        private BaseViewModel<TModelType> _viewModel;

        internal BaseViewModelStateHelper(BaseViewModel<TModelType> viewModel)
        {
            _viewModel = viewModel;
        }

        public void SuppressRaisedEvents(bool suppress)
        {
            if (suppress)
            {
                // Only the first of nested calls sets the flag. For example, true, true, false
                // leaves the count at 1, so events stay suppressed until a second false arrives.
                if (_suppressRaisedEventsCount == 0)
                    _viewModel.SuppressRaisedEvents = true;
                _suppressRaisedEventsCount++;
            }
            else
            {
                // A false call with no earlier true call takes the count to -1 and leaves the flag
                // as it is.
                _suppressRaisedEventsCount--;
                if (_suppressRaisedEventsCount == 0)
                    _viewModel.SuppressRaisedEvents = false;
            }
        }

        public void SuppressDisplayListConstruction(bool suppress)
        {
            if (suppress)
            {
                if (_suppressDisplayListConstructionCount == 0)
                    _viewModel.SuppressDisplayListConstruction = true;
                _suppressDisplayListConstructionCount++;
            }
            else
            {
                _suppressDisplayListConstructionCount--;
                if (_suppressDisplayListConstructionCount == 0)
                    _viewModel.SuppressDisplayListConstruction = false;
            }
        }

        public void SuppressAutoResortRegroupAndRefilter(bool suppress)
        {
            if (suppress)
            {
                // This switch works the other way round from the other two: suppressing sets
                // AutoResortRegroupAndRefilter to false, and the last release sets it to true,
                // whatever it was before the first call.
                if (_suppressAutoResortRegroupAndRefilter == 0)
                    _viewModel.AutoResortRegroupAndRefilter = false;
                _suppressAutoResortRegroupAndRefilter++;
            }
            else
            {
                _suppressAutoResortRegroupAndRefilter--;
                if (_suppressAutoResortRegroupAndRefilter == 0)
                    _viewModel.AutoResortRegroupAndRefilter = true;
            }
        }
    }
}
