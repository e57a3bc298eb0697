/*
 * Turns a position's allocation key into grid text: active keys show only their name, and other
 * statuses add a localized status label from a lookup built once per instance in the constructor.
 */
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    internal class AllocationKeyFormatter : PositionPropertyFormatter<AllocationKeyInfo>
    {
        /// <summary>
        /// Maps each status to its label and is filled by BuildStatusStringCache; a status missing
        /// from it falls back to its enum name.
        /// </summary>
        private Dictionary<AllocationKeyStatus, string> _statusStrings;

        public AllocationKeyFormatter()
        {
            BuildStatusStringCache();
        }

        private void BuildStatusStringCache()
        {
            _statusStrings = new Dictionary<AllocationKeyStatus, string>
                             {
                                 { AllocationKeyStatus.Active, string.Empty },
                                 { AllocationKeyStatus.Inactive, ClientStation.Strings.AllocationKeyStatusInactive },
                                 { AllocationKeyStatus.OneTime, ClientStation.Strings.AllocationKeyStatusOneTime },
                                 { AllocationKeyStatus.Deleted, ClientStation.Strings.AllocationKeyStatusDeleted }
                             };
        }

        protected override object FormatValue(AllocationKeyInfo propertyValue, IPositionModelItem position)
        {
            if (propertyValue == null)
            {
                return string.Empty;
            }
            // Active keys skip the label and return the name as is, which may be null.
            if (propertyValue.Status == AllocationKeyStatus.Active)
            {
                return propertyValue.Name;
            }

            string displayStatus;
            if (!_statusStrings.TryGetValue(propertyValue.Status, out displayStatus))
            {
                displayStatus = propertyValue.Status.ToString();
            }

            // With no name, only the label is shown. Otherwise name "Key A" with status Inactive
            // gives "Key A (" plus the Inactive resource text plus ")".
            return string.IsNullOrEmpty(propertyValue.Name) ? $"{displayStatus}" : $"{propertyValue.Name} ({displayStatus})";
        }
    }
}
