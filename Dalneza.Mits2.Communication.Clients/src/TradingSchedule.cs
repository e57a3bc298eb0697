/*
 * Holds an ordered list of time and market-state entries built on ListBase. The shared Unknown
 * instance is a frozen, empty schedule and the only one whose IsValid is false. AsReadOnly returns
 * a frozen copy, and FindAll hands its filtered list straight to a private constructor that takes
 * ownership of it instead of copying it.
 */
using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
    public class TradingSchedule : ListBase<TradingScheduleItem>
    {
        public static readonly TradingSchedule Unknown;
        /// <summary>
        /// Sets _isValid after the instance initializer has made it true, then freezes the
        /// schedule, so Unknown is empty and can't be changed.
        /// </summary>
        static TradingSchedule()
        {
            Unknown = new TradingSchedule() { _isValid = false };
            Unknown.MakeReadOnly();
        }

        private bool _isValid = true;

        public TradingSchedule()
        { }

        public TradingSchedule(Int32 capacity) : base(capacity)
        { }

        public TradingSchedule(IEnumerable<TradingScheduleItem> source) : base(source)
        { }

        private TradingSchedule(List<TradingScheduleItem> source, Boolean takeOwnership)
            : base(source, takeOwnership)
        { }

        public bool IsValid { get { return _isValid; } }

        public TradingSchedule AsReadOnly()
        {
            if (IsReadOnly)
                return this;

            TradingSchedule copy = new TradingSchedule(this);
            copy.MakeReadOnly();
            return copy;
        }

        /// <summary>
        /// The new list from InnerList.FindAll is handed over rather than copied. The result is a
        /// new schedule, so its IsValid is true even when FindAll is called on Unknown.
        /// </summary>
        public TradingSchedule FindAll(Predicate<TradingScheduleItem> match)
        {
            return new TradingSchedule(InnerList.FindAll(match), true);
        }
    }


    public class TradingScheduleItem
    {
        public DateTime Time { get; private set; }
        public ExchangeTradeState State { get; private set; }

        public TradingScheduleItem(DateTime time, ExchangeTradeState state)
        {
            Time = time;
            State = state;
        }

        /// <summary>
        /// Shows the time to the minute, then OPENED or CLOSED as TradeHelper.IsMarketOpened
        /// decides, then the raw State value in parentheses.
        /// </summary>
        public override string ToString()
        {
            var stateStr = TradeHelper.IsMarketOpened(State) ? "OPENED" : "CLOSED";
            return String.Format("{0:yyyy-MM-dd HH:mm} --> {1} ({2})", Time, stateStr, State);
        }
    }
}
