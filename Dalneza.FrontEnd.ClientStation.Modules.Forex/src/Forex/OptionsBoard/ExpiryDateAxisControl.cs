using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
    /// <summary>
    /// The horizontal axis above the tiles: one ExpiryDateControl per displayed expiry column,
    /// starting at the view model's first displayed expiry date.
    /// </summary>
    public class ExpiryDateAxisControl : BaseAxisControl
    {
        public ExpiryDateAxisControl()
        {
            Orientation = Orientation.Horizontal;
        }

        protected override void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.ViewModel_PropertyChanged(sender, e);

            if (e.PropertyName == "FirstDisplayedExpiryDateIndex")
            {
                PopulateControls();
            }
        }

        /// <summary>
        /// Shows the dates again in the current date format, after a locale or format change.
        /// </summary>
        public void RefreshDateFormats()
        {
            PopulateControls();
        }

        protected override void PopulateControls()
        {
            if (ViewModel == null) return;

            IList<DateTime> expiryDateAxis = ViewModel.ExpiryDateAxis;
            int index = ViewModel.FirstDisplayedExpiryDateIndex;
            foreach (ExpiryDateControl control in OrderedControls)
            {
                control.Visible = index >= 0 && index < expiryDateAxis.Count;
                if (control.Visible)
                {
                    control.ExpiryDate = expiryDateAxis[index];
                }
                index++;
            }
        }

        protected override Control CreateNewControl()
        {
            return new ExpiryDateControl();
        }
    }
}
