/*
 * One netting record that links an opening position to the closing position that reduced it, built
 * from a DataRowView. The view's row is wrapped as an IDataRow, and each column is read with a
 * default. The constructor builds an Instrument, a read-only ContractParameters and separate
 * opening and closing PositionCosts from the row's cost columns. Equality compares every exposed
 * property except ItemId, and GetHashCode folds the same set of values.
 */
using System;
using System.Data;
using System.Diagnostics;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients {
  [DebuggerDisplay("Opening={OpeningPositionId}, Closing={ClosingPositionId}, Account={AccountId}, AmountClosed={AmountClosed}")]
  public sealed class NettingDetails : IEquatable<NettingDetails> {
    /// <summary>
    /// The view is unwrapped to its DataRow, then Wrap turns that into the IDataRow that the main
    /// constructor reads.
    /// </summary>
    public NettingDetails(DataRowView row) : this(row.Row) {}

    NettingDetails(DataRow row) : this(row.Wrap()) {}

    NettingDetails(IDataRow row) {
      AccountId = row.SafeGetValue("AccountId", "");
      var instrumentName = row.SafeGetValue("InstrumentName", "");
      var instrumentType = row.SafeGetValue("InstrumentType", InstrumentTypes.None);
      // A combined instrument type is replaced with None before the Instrument is built, so only
      // plain types reach it.
      if (Instrument.IsCombinedInstrumentTypes(instrumentType)) {
        instrumentType = InstrumentTypes.None;
      }
      Instrument = new Instrument(instrumentName, instrumentType, true);
      var valueDate = row.SafeGetValue("ValueDate", DateTime.MinValue);
      var putCallType = row.SafeGetEnumValue("PutCall", PutCallType.NotSet);
      var expiryDate = row.SafeGetValue("ExpiryDate", DateTime.MinValue);
      var strike = row.SafeGetValue("Strike", 0.0);
      var lowerBarrier = row.SafeGetValue("LowerBarrier", 0.0);
      var upperBarrier = row.SafeGetValue("UpperBarrier", 0.0);
      var expirationCut = row.SafeGetEnumValue("ExpiryCut", ExpirationCut.StandardExpiryCut);

      // The value date is wrapped as a ForwardDate. The -1 argument and
      // ForexOptionStrategyTypes.None are fixed here, not read from the row.
      Contract = new ContractParameters(putCallType, expiryDate, strike, expirationCut, lowerBarrier, upperBarrier, -1,
                                        ForexOptionStrategyTypes.None, new ForwardDate(valueDate));
      // The contract takes part in Equals and GetHashCode, so it is made read-only once it is
      // built.
      Contract.MakeReadOnly();

      OpeningPositionId = row.SafeGetValue("OpeningPositionId", -1);
      OpeningExecutionTime = row.SafeGetValue("OpeningExecutionTime", DateTime.MinValue);
      OpeningPrice = row.SafeGetValue("OpeningPrice", 0.0);
      // Cost columns are negated. Example: commission 2.5, exchange fee 1.0 and stamp duty 0.5
      // become -2.5, -1.0 and -0.5, with a total of -4.0. The fourth PositionCosts argument is
      // passed as 0.
      var commission = -row.SafeGetValue("OpenCommission", 0.0);
      var exchangeFee = -row.SafeGetValue("OpenExchangeFee", 0.0);
      var stampDuty = -row.SafeGetValue("OpenStampDuty", 0.0);

      OpenCosts = new PositionCosts(commission, exchangeFee, 0, stampDuty, commission + exchangeFee + stampDuty);
      OpeningInstrumentToEntityCurrencyConversionRate = row.SafeGetValue("OpeningInstrumentToEntityCurrencyConversionRate", 0.0);

      ClosingPositionId = row.SafeGetValue("ClosingPositionId", -1);
      ClosingExecutionTime = row.SafeGetValue("ClosingExecutionTime", DateTime.MinValue);
      ClosingPrice = row.SafeGetValue("ClosingPrice", 0.0);
      commission = -row.SafeGetValue("CloseCommission", 0.0);
      exchangeFee = -row.SafeGetValue("CloseExchangeFee", 0.0);
      stampDuty = -row.SafeGetValue("CloseStampDuty", 0.0);

      CloseCosts = new PositionCosts(commission, exchangeFee, 0, stampDuty, commission + exchangeFee + stampDuty);
      ClosingInstrumentToEntityCurrencyConversionRate = row.SafeGetValue("ClosingInstrumentToEntityCurrencyConversionRate", 0.0);

      IsExplicitClose = row.SafeGetValue("IsExplicitClose", false);
      AmountClosed = row.SafeGetValue("AmountClosed", 0.0);
      ClosedProfitLoss = row.SafeGetValue("ClosedProfitLoss", 0.0);
      ClosedValue = row.SafeGetValue("ClosedValue", 0.0);
      TradeDate = row.SafeGetValue("TradeDate", DateTime.MinValue);

      // Unlike the other columns, these flags default to true when absent.
      OpeningInstrumentToEntityCurrencyConversionRateIsFluctuating = row.SafeGetValue("OpeningInstrumentToEntityCurrencyConversionRateIsFluctuating", true);
      ClosingInstrumentToEntityCurrencyConversionRateIsFluctuating = row.SafeGetValue("ClosingInstrumentToEntityCurrencyConversionRateIsFluctuating", true);
    }


    #region Equality members

    public static bool operator ==(NettingDetails a, NettingDetails b) {
      return Equals(a, b);
    }

    public static bool operator !=(NettingDetails a, NettingDetails b) {
      return !Equals(a, b);
    }

    public override bool Equals(object obj) {
      var instrumentInfo = obj as NettingDetails;
      return Equals(instrumentInfo);
    }

    /// <summary>
    /// Fields are compared one by one, returning false at the first difference. Doubles and dates
    /// must match exactly.
    /// </summary>
    public bool Equals(NettingDetails other) {
      if (other == null)
        return false;
      if (ReferenceEquals(this, other))
        return true;
      if (OpeningPositionId != other.OpeningPositionId)
        return false;
      if (ClosingPositionId != other.ClosingPositionId)
        return false;
      if (AmountClosed != other.AmountClosed)
        return false;
      if (ClosedProfitLoss != other.ClosedProfitLoss)
        return false;
      if (ClosedValue != other.ClosedValue)
        return false;
      if (IsExplicitClose != other.IsExplicitClose)
        return false;

      if (OpeningExecutionTime != other.OpeningExecutionTime)
        return false;
      if (OpeningPrice != other.OpeningPrice)
        return false;
      if (OpenCosts != other.OpenCosts)
        return false;
      if (OpeningInstrumentToEntityCurrencyConversionRate != other.OpeningInstrumentToEntityCurrencyConversionRate)
        return false;

      if (ClosingExecutionTime != other.ClosingExecutionTime)
        return false;
      if (ClosingPrice != other.ClosingPrice)
        return false;
      if (CloseCosts != other.CloseCosts)
        return false;
      if (ClosingInstrumentToEntityCurrencyConversionRate != other.ClosingInstrumentToEntityCurrencyConversionRate)
        return false;
      // The account id is compared ordinally and ignoring case, so "abc1" and "ABC1" match.
      if (string.Compare(AccountId, other.AccountId, StringComparison.OrdinalIgnoreCase) != 0)
        return false;

      if (Instrument != other.Instrument)
        return false;
      if (Contract != other.Contract)
        return false;
      if (TradeDate != other.TradeDate)
        return false;

      if (OpeningInstrumentToEntityCurrencyConversionRateIsFluctuating != other.OpeningInstrumentToEntityCurrencyConversionRateIsFluctuating)
        return false;
      if (ClosingInstrumentToEntityCurrencyConversionRateIsFluctuating != other.ClosingInstrumentToEntityCurrencyConversionRateIsFluctuating)
        return false;

      return true;
    }

    /// <summary>
    /// Starts from the opening position id's hash, then for each following field multiplies by 63
    /// and XORs in that field's hash. The fields are taken in the same order that Equals checks
    /// them.
    /// </summary>
    public override int GetHashCode() {
      var hash = OpeningPositionId.GetHashCode();
      hash = hash*63 ^ ClosingPositionId.GetHashCode();
      hash = hash*63 ^ AmountClosed.GetHashCode();
      hash = hash*63 ^ ClosedProfitLoss.GetHashCode();
      hash = hash*63 ^ ClosedValue.GetHashCode();
      hash = hash*63 ^ IsExplicitClose.GetHashCode();

      hash = hash*63 ^ OpeningExecutionTime.GetHashCode();
      hash = hash*63 ^ OpeningPrice.GetHashCode();
      hash = hash*63 ^ OpenCosts.GetHashCode();
      hash = hash*63 ^ OpeningInstrumentToEntityCurrencyConversionRate.GetHashCode();

      hash = hash*63 ^ ClosingExecutionTime.GetHashCode();
      hash = hash*63 ^ ClosingPrice.GetHashCode();
      hash = hash*63 ^ CloseCosts.GetHashCode();
      hash = hash*63 ^ ClosingInstrumentToEntityCurrencyConversionRate.GetHashCode();

      hash = hash*63 ^ AccountId.GetHashCode();
      hash = hash*63 ^ Instrument.GetHashCode();
      hash = hash*63 ^ Contract.GetHashCode();
      hash = hash*63 ^ TradeDate.GetHashCode();

      hash = hash*63 ^ OpeningInstrumentToEntityCurrencyConversionRateIsFluctuating.GetHashCode();
      hash = hash*63 ^ ClosingInstrumentToEntityCurrencyConversionRateIsFluctuating.GetHashCode();
      return hash;
    }

    #endregion

    /// <summary>
    /// Joins the opening id, closing id and trade date with spaces. The date is formatted with the
    /// current culture, so the text varies by locale. Example: 10 and 20 give "10 20 " followed by
    /// the date.
    /// </summary>
    public string ItemId {
      get { return String.Format("{0} {1} {2}", OpeningPositionId, ClosingPositionId, TradeDate); }
    }

    public string AccountId { get; private set; }
    public Instrument Instrument { get; private set; }
    public ContractParameters Contract { get; private set; }

    public int OpeningPositionId { get; private set; }
    public DateTime OpeningExecutionTime { get; private set; }
    public double OpeningPrice { get; private set; }
    public PositionCosts OpenCosts { get; private set; }
    public double OpeningInstrumentToEntityCurrencyConversionRate { get; private set; }

    public int ClosingPositionId { get; private set; }
    public DateTime ClosingExecutionTime { get; private set; }
    public double ClosingPrice { get; private set; }
    public PositionCosts CloseCosts { get; private set; }
    public double ClosingInstrumentToEntityCurrencyConversionRate { get; private set; }

    public bool IsExplicitClose { get; private set; }
    public double AmountClosed { get; private set; }
    public double ClosedProfitLoss { get; private set; }
    public double ClosedValue { get; private set; }

    public DateTime TradeDate { get; private set; }

    public bool OpeningInstrumentToEntityCurrencyConversionRateIsFluctuating { get; private set; }
    public bool ClosingInstrumentToEntityCurrencyConversionRateIsFluctuating { get; private set; }
  }
}
