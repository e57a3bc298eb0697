/*
 * Rejects a sell-to-open contract option order when it is an if-done slave, when a long position
 * exists, or, with net orders included, when the long position plus buy-to-open orders is
 * positive. Each case reports at the base error level on the "BuySell" field.
 */
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Validation.ContractOptions
{
  public class CoSellToOpenValidator : CoPotentialPositionValidatorBase
  {
    protected override void DoValidate(ValidationResult result)
    {
      if (OrderParameters.OrderRelation == OpenOrderRelation.IfDone
        || OrderParameters.OrderRelation == OpenOrderRelation.IfDoneOco)
      {
        result.AddEntry(ErrorLevel, "BuySell", Strings.ValidationErrorIfDoneToOpenNotValid);
        return;
      }

      if (ContractOptionValidationData.NetPosition?.Long > 0)
      {
        result.AddEntry(ErrorLevel, "BuySell", Strings.ValidationErrorSellToOpenNotValidPositions);
        return;
      }

      if (IncludeNetOrders)
      {
        // Missing position or order data makes the sum null, so the check passes.
        var amount = ContractOptionValidationData.NetPosition?.Long + ContractOptionValidationData.NetOrders?.BuyToOpen;
        if (amount > 0)
        {
          result.AddEntry(ErrorLevel, "BuySell", Strings.ValidationErrorSellToOpenNotValidOrders);
        }
      }
    }
  }
}
