/*
 * Base for contract option position validators. Init stores the order, the validation data and the
 * net-order flag and fixes the error level. Validate throws until Init has run, then delegates to
 * the subclass's DoValidate.
 */
using System;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Validation.ContractOptions
{
  public abstract class CoPotentialPositionValidatorBase : ICoPotentialPositionValidator
  {
    private bool _inited;

    protected abstract void DoValidate(ValidationResult result);

    public void Init(OrderParameters orderParameters, ContractOptionValidationData contractOptionValidationData, bool includeNetOrders)
    {
      OrderParameters = orderParameters;
      ContractOptionValidationData = contractOptionValidationData;
      IncludeNetOrders = includeNetOrders;
      // Computed once here, so ErrorLevel is not re-evaluated if the account changes later.
      ErrorLevel = GetErrorLevel();
      _inited = true;
    }

    protected internal OrderParameters OrderParameters { get; private set; }

    protected internal ContractOptionValidationData ContractOptionValidationData { get; private set; }

    protected internal bool IncludeNetOrders { get; private set; }

    protected internal ValidationStatus ErrorLevel { get; private set; }

    public void Validate(ValidationResult result)
    {
      if (!_inited)
      {
        throw new InvalidOperationException("Init must be called before validate.");
      }
      DoValidate(result);
    }

    /// <summary>
    /// Allocation accounts get warnings instead of errors, and a null account counts as
    /// non-allocation, giving Error.
    /// </summary>
    private ValidationStatus GetErrorLevel()
    {
      var account = ContractOptionValidationData.Account;

      return account != null && account.IsAllocationAccount ? ValidationStatus.Warning : ValidationStatus.Error;
    }

    /// <summary>
    /// Turns Error into Warning for an order whose OrderId is 0; a Warning base level stays
    /// Warning.
    /// </summary>
    protected ValidationStatus ModerateValidationStatus()
    {
      var result = ErrorLevel;
      // If there's new unplaced order it's not an error
      if (result == ValidationStatus.Error && OrderParameters.OrderId == 0)
      {
        result = ValidationStatus.Warning;
      }
      return result;
    }
  }
}
