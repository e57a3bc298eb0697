/*
 * Rounds an amount down to a whole multiple of a contract size, and defines the exception that
 * carries the two items that clash when a board layout is built.
 */
using System;

using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
  public static class ContractSizeHelper
  {
    public const double Zero = 0;

    public static double RoundAmountToContractSizeMultiple(
      double amount,
      double contractSize)
    {
      // A zero contract size returns zero instead of dividing by it.
      if (contractSize == Zero)
      {
        return Zero;
      }

      // Floor rounds toward negative infinity: 2500 with size 1000 gives 2000, and -2500 gives
      // -3000.
      return Math.Floor(amount / contractSize)*contractSize;
    }
  }

  /// <summary>
  /// Thrown by OptionsBoardViewModel.SetLayout with the earlier item first and the incoming item
  /// second.
  /// </summary>
  public class DuplicateContractDetailsException : Exception
  {
    private readonly OptionViewModelItem _item1;

    private readonly OptionViewModelItem _item2;

    public DuplicateContractDetailsException(
      OptionViewModelItem item1,
      OptionViewModelItem item2)
    {
      _item1 = item1;
      _item2 = item2;
    }

    public OptionViewModelItem Item1
    {
      get { return _item1; }
    }

    public OptionViewModelItem Item2
    {
      get { return _item2; }
    }
  }
}
