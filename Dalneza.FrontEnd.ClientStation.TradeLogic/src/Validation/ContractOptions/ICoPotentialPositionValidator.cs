/*
 * Declares a validator set up through Init and run through Validate, which writes into a supplied
 * ValidationResult.
 */
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Validation.ContractOptions
{
    public interface ICoPotentialPositionValidator
    {
        void Init(OrderParameters orderParameters, ContractOptionValidationData contractOptionValidationData, bool includeNetOrders);
        void Validate(ValidationResult result);
    }
}
