/*
 * Instrument grid row: its data, contract parameters and DMA flag, plus a validity check for each
 * trade-feed field.
 */
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.Model
{
  public interface IInstrumentDataRow
  {
    InstrumentData InstrumentData { get; }
    ContractParameters ContractParameters { get; }
    bool IsDmaAccount { get; }
    bool IsFieldValid(TradeFeedField tradeFeedField);
  }
}
