/*
 * Rejects a buy-to-open contract option order when it is an if-done slave, when a short position
 * exists, or, with net orders included, when the short position plus sell-to-open orders is
 * positive. Each case reports at the base error level on the "BuySell" field.
 */
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Validation.ContractOptions
{
  public class CoBuyToOpenValidator : CoPotentialPositionValidatorBase
  {
    protected override void DoValidate(ValidationResult result)
    {
      if (OrderParameters.OrderRelation == OpenOrderRelation.IfDone
        || OrderParameters.OrderRelation == OpenOrderRelation.IfDoneOco)
      {
        result.AddEntry(ErrorLevel, "BuySell", Strings.ValidationErrorIfDoneToOpenNotValid);
        return;
      }

      if (ContractOptionValidationData.NetPosition?.Short > 0)
      {
        result.AddEntry(ErrorLevel, "BuySell", Strings.ValidationErrorBuyToOpenNotValidPositions);
        return;
      }

      if (IncludeNetOrders)
      {
        // Missing position or order data makes the sum null, so the check passes.
        var amount = ContractOptionValidationData.NetPosition?.Short + ContractOptionValidationData.NetOrders?.SellToOpen;
        if (amount > 0)
        {
          result.AddEntry(ErrorLevel, "BuySell", Strings.ValidationErrorBuyToOpenNotValidOrders);
        }
      }
    }
  }
}
