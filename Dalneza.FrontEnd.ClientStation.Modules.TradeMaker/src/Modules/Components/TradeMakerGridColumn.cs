/*
 * Numbers the TradeMaker grid columns with explicit values 0 through 9, so casting a member to int
 * gives a fixed value without gaps.
 */
using System;
using System.ComponentModel;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    public enum TradeMakerGridColumn
    {
        Id = 0,
        InstrumentTypeIcon = 1,
        Market = 2,
        Instrument = 3,
        Type = 4,
        Description = 5,
        CreateTime = 6,
        UpdateTime = 7,
        State = 8,
        OpenClosed = 9
    };
}
