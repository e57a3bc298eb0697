/*
 * Names the price alerter grid columns: alert id, market and its icon, instrument, condition,
 * value, repeat, active state, comment, distance and account.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    public enum PriceAlerterGridColumn
    {
        AlertDefinitionID,
        Market,
        MarketIcon,
        Instrument,
        Type,
        Condition,
        Value,
        Repeat,
        Active,
        ActiveString,
        Comment,
        CurrentValue,
        DistanceToMarket,
        ExpiryDate,
        Account
    }
}
