using System;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    /// <summary>
    /// One row of the trade idea grid: a trade idea with its instrument. The grid reads the
    /// properties named after the TradeMakerGridColumn members.
    /// </summary>
    public class TradeMakerModelItem
    {
        public TradeMakerModelItem(TradeIdea idea, InstrumentData instrumentData)
        {
            Idea = idea;
            InstrumentData = instrumentData;
        }

        public TradeIdea Idea { get; private set; }

        /// <summary>
        /// Null when the instrument cache does not know the idea's instrument.
        /// </summary>
        public InstrumentData InstrumentData { get; private set; }

        public int Id
        {
            get { return Idea.Id; }
        }

        /// <summary>
        /// True once any Read bit is set in the user's state of the idea.
        /// </summary>
        public bool Read
        {
            get { return (Idea.UserState & TradeIdeaUserState.Read) != 0; }
        }

        public TradeIdeaState State
        {
            get { return Idea.State; }
        }

        public InstrumentColumnInfo InstrumentTypeIcon
        {
            get { return new InstrumentColumnInfo(InstrumentData, Idea.Instrument); }
        }

        public InstrumentCategory Market
        {
            get { return InstrumentData != null ? InstrumentData.InstrumentCategory : InstrumentCategory.Indeterminate; }
        }

        public InstrumentColumnInfo Instrument
        {
            get { return new InstrumentColumnInfo(InstrumentData, Idea.Instrument); }
        }

        public string Type
        {
            get { return Idea.TypeName; }
        }

        public string Description
        {
            get { return Idea.Description; }
        }

        public DateTime CreateTime
        {
            get { return Idea.CreatedTime; }
        }

        public DateTime UpdateTime
        {
            get { return Idea.UpdateTime; }
        }
    }
}
