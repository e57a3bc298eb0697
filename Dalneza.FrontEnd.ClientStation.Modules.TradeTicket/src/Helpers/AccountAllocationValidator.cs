using System;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Helpers
{
    /// <summary>
    /// Validates that an allocation account is used only with an instrument whose trade interface
    /// supports allocation. The result depends on both the account and the instrument, so it is
    /// computed again whenever either changes.
    /// </summary>
    public class AccountAllocationValidator : IValidator
    {
        private IValidationResult _validationResult = Dalneza.FrontEnd.ClientStation.ValidationResult.Empty;

        public IValidationResult ValidationResult
        {
            get { return _validationResult; }
        }

        public event EventHandler ValidationResultChanged;

        public void ValidateAccountAllocation(Account account, ITradeInterface tradeInterface)
        {
            var result = new Dalneza.FrontEnd.ClientStation.ValidationResult();
            if (account != null && account.IsAllocationAccount && tradeInterface != null && !tradeInterface.SupportsAllocation)
            {
                result.AddEntry(new ValidationInfo(ValidationStatus.Error, "Account", Strings.ValidationErrorInstrumentIncompatibleWithAllocations));
            }

            _validationResult = result;
            ValidationResultChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
