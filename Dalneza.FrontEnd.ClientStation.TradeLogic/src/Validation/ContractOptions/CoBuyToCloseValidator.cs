/*
 * Checks that a buy-to-close contract option order fits the short position and, when net orders
 * are included, the short left after other buy-to-close orders. If-done slaves go to a separate
 * check that credits the entry order's amount. Exceeding the position reports at the base error
 * level and stops, while exceeding what orders leave reports at the moderated level, both on the
 * "Amount" field.
 */
using System;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Validation.ContractOptions
{
  public class CoBuyToCloseValidator : CoPotentialPositionValidatorBase
  {
    protected override void DoValidate(ValidationResult result)
    {
      if (OrderParameters.OrderRelation == OpenOrderRelation.IfDone || OrderParameters.OrderRelation == OpenOrderRelation.IfDoneOco)
      {
        ValidateBuyToCloseIfDoneSlave(result);
        return;
      }

      var amount = OrderParameters.AmountRemaining;
      // Lifted comparison: with no position data the right side is null and the test is false, so
      // nothing is reported.
      if (amount > ContractOptionValidationData.NetPosition?.Short)
      {
        result.AddEntry(ErrorLevel, "Amount", Strings.ValidationErrorBuyToCloseNotValidPositions);
        return;
      }
      if (IncludeNetOrders)
      {
        // Example for an already placed order: short 10 and buy-to-close orders 6 that include
        // this order's own 4 remaining give 10 - 2 = 8 available.
        var available = ContractOptionValidationData.NetPosition?.Short - ConflictingBuyToCloseOrders;
        if (OrderParameters.AmountRemaining > available)
        {
          var valStatus = ModerateValidationStatus();
          result.AddEntry(valStatus, "Amount", Strings.ValidationErrorBuyToCloseNotValidOrders);
        }
      }
    }

    /// <summary>
    /// Amount available to close once the entry order fills. Without position data nothing is
    /// checked, as in the main path.
    /// </summary>
    private void ValidateBuyToCloseIfDoneSlave(ValidationResult result)
    {
      if (ContractOptionValidationData.NetPosition == null)
      {
        return;
      }
      // Starts from the entry order's amount, and statuses not listed below keep it unchanged.
      var amount = ContractOptionValidationData.EntryOrderInfo.Amount;
      switch (ContractOptionValidationData.EntryOrderInfo.Status)
      {
        case RelatedOrderStatus.NotPlacedYet:
        case RelatedOrderStatus.PlacedButNotFilled:
          // Only a negative short reduces it: entry 5 with short -2 gives 3, and with short 4 it
          // stays 5.
          amount += Math.Min(ContractOptionValidationData.NetPosition.Short, 0);
          break;
        case RelatedOrderStatus.Filled:
          // Once the entry order is filled, the actual short caps it: entry 5 and short 3 give 3.
          amount = Math.Min(ContractOptionValidationData.NetPosition.Short, amount);
          break;
      }

      if (amount < OrderParameters.AmountRemaining)
      {
        var detailedInfo = string.Format(Strings.ValidationErrorBuyToCloseIdSlavePositions1, amount);
        result.AddEntry(ErrorLevel, "Amount", detailedInfo);
        return;
      }
      if (IncludeNetOrders)
      {
        // Statuses not listed leave amount at the value from the position check.
        switch (ContractOptionValidationData.EntryOrderInfo.Status)
        {
          case RelatedOrderStatus.Filled:
            amount = ContractOptionValidationData.NetPosition.Short - ConflictingBuyToCloseOrders;
            break;
          case RelatedOrderStatus.NotPlacedYet:
          case RelatedOrderStatus.PlacedButNotFilled:
            amount = ContractOptionValidationData.NetPosition.Short - ConflictingBuyToCloseOrders + ContractOptionValidationData.EntryOrderInfo.Amount;
            break;
        }

        if (amount < OrderParameters.AmountRemaining)
        {
          // Zero or less gives the message without a figure.
          var detailedInfo = amount > 0
            ? string.Format(Strings.ValidationErrorBuyToCloseIdSlaveOrders1, amount)
            : Strings.ValidationErrorBuyToCloseNotValidOrders;
          var valStatus = ModerateValidationStatus();
          result.AddEntry(valStatus, "Amount", detailedInfo);
        }
      }
    }

    /// <summary>
    /// Net buy-to-close order amount minus what belongs to this order or its linked order, so the
    /// order is not counted against itself. With no net-order data it gives 0.
    /// </summary>
    private double ConflictingBuyToCloseOrders
    {
      get
      {
        var originalOrderAmount = 0D;
        if (OrderParameters.OrderId != 0)
        {
          originalOrderAmount = ContractOptionValidationData.OriginalOrderAmountRemaining;
        }

        if (ContractOptionValidationData.OtherRelatedOrderInfo.Status == RelatedOrderStatus.PlacedButNotFilled)
        {
          // Only the larger of the own and related remaining amounts is subtracted, not their sum.
          originalOrderAmount = Math.Max(originalOrderAmount, ContractOptionValidationData.OtherRelatedOrderInfo.OriginalOrderAmountRemaining);
        }
        else if (OrderParameters.OrderRelation == OpenOrderRelation.Oco || OrderParameters.OrderRelation == OpenOrderRelation.IfDoneOco)
        {
          if (ContractOptionValidationData.EntryOrderInfo.Status == RelatedOrderStatus.PlacedButNotFilled)
          {
            originalOrderAmount = Math.Max(originalOrderAmount, ContractOptionValidationData.EntryOrderInfo.OriginalOrderAmountRemaining);
          }
        }

        return ContractOptionValidationData.NetOrders == null ? 0 : ContractOptionValidationData.NetOrders.BuyToClose - originalOrderAmount;
      }
    }
  }
}
