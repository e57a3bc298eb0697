/*
 * Translates between price list grid columns and price feed fields in both directions. The static
 * constructor builds a fixed column-to-field table and then inverts it into a field-to-columns
 * lookup, because several columns can share one field. Single-column lookups read the first table.
 * Batches of feed updates go through the inverted table to produce the grid columns to refresh,
 * plus a flag asking for the whole row when a field has no column or is FirstFieldId.
 */
using System.Collections.Generic;
using System.Linq;
using Dalneza.Mits2.Communication.Clients.PriceFeed;
using PriceFeedField = Dalneza.Mits2.Communication.Clients.PriceFeed.PriceFeedField;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    internal class ColumnToFeedFieldMapper
    {
        /// <summary>
        /// Result of mapping one batch of updates: the columns to refresh, and a flag set when the
        /// column list alone does not cover the change.
        /// </summary>
        internal class MappedGridColumnsToPriceFields
        {
            public bool WholeRowAffected { get; private set; }
            public List<PriceListGridColumn> Columns { get; private set; }

            public MappedGridColumnsToPriceFields(bool wholeRowAffected, List<PriceListGridColumn> foundColumns)
            {
                WholeRowAffected = wholeRowAffected;
                Columns = foundColumns;
            }
        }

        private static readonly Dictionary<PriceListGridColumn, PriceFeedField> s_columnsToFields;
        /// <summary>
        /// Inverse of s_columnsToFields, built once in the static constructor. A field can list
        /// several columns; TimeToday maps to both LastUpdated and LastUpdatedDate.
        /// </summary>
        private static readonly Dictionary<PriceFeedField, List<PriceListGridColumn>> s_fieldsToColumns;

        static ColumnToFeedFieldMapper()
        {
            s_columnsToFields = new Dictionary<PriceListGridColumn, PriceFeedField>
            {
            # region Column to PriceFeedField

                {PriceListGridColumn.Ask, PriceFeedField.Offer},
                {PriceListGridColumn.AskSize, PriceFeedField.OfferSize},
                {PriceListGridColumn.AskYield, PriceFeedField.OfferYield},

                {PriceListGridColumn.Bid, PriceFeedField.Bid},
                {PriceListGridColumn.BidSize, PriceFeedField.BidSize},
                {PriceListGridColumn.BidYield, PriceFeedField.BidYield},

                {PriceListGridColumn.Delay, PriceFeedField.DelayInSeconds},
                {PriceListGridColumn.ExpiryDate, PriceFeedField.Expiry},
                {PriceListGridColumn.High, PriceFeedField.High},

                {PriceListGridColumn.LastClose, PriceFeedField.Close},
                {PriceListGridColumn.LastTraded, PriceFeedField.Last},
                {PriceListGridColumn.LastUpdated, PriceFeedField.TimeToday},
                {PriceListGridColumn.LastUpdatedDate, PriceFeedField.TimeToday},
                {PriceListGridColumn.Low, PriceFeedField.Low},

                {PriceListGridColumn.NetChange, PriceFeedField.NetChange},
                {PriceListGridColumn.Open, PriceFeedField.Open},
                {PriceListGridColumn.OpenInterest, PriceFeedField.OpenInterest},

                {PriceListGridColumn.PctChange, PriceFeedField.PctChange},
                {PriceListGridColumn.Volume, PriceFeedField.Volume},
                {PriceListGridColumn.ValueDate, PriceFeedField.ValueDate},
                {PriceListGridColumn.SwapAsk, PriceFeedField.SwapAsk},
                {PriceListGridColumn.SwapBid, PriceFeedField.SwapBid},
                {PriceListGridColumn.ForwardSpotAsk, PriceFeedField.ForwardSpotAsk},
                {PriceListGridColumn.ForwardSpotBid, PriceFeedField.ForwardSpotBid},
                {PriceListGridColumn.LastPriceUpdated, PriceFeedField.TradeTimeToday},
                {PriceListGridColumn.VolatilityMid, PriceFeedField.DeliverableVolatilityMid},
                {PriceListGridColumn.GreekDelta, PriceFeedField.DeliverableGreekDelta},
                {PriceListGridColumn.GreekGamma, PriceFeedField.DeliverableGreekGamma},
                {PriceListGridColumn.GreekRho, PriceFeedField.DeliverableGreekRho},
                {PriceListGridColumn.GreekTheta, PriceFeedField.DeliverableGreekTheta},
                {PriceListGridColumn.GreekVega, PriceFeedField.DeliverableGreekVega},

            #endregion
            };

            s_fieldsToColumns = new Dictionary<PriceFeedField, List<PriceListGridColumn>>();

            // Each column key is unique, so no list receives the same column twice. A field's
            // first column creates its list.
            foreach (KeyValuePair<PriceListGridColumn, PriceFeedField> column in s_columnsToFields)
            {
                PriceFeedField field = column.Value;
                PriceListGridColumn gridColumn = column.Key;

                if (!s_fieldsToColumns.ContainsKey(field))
                {
                    s_fieldsToColumns.Add(field, new List<PriceListGridColumn>());
                }

                s_fieldsToColumns[field].Add(gridColumn);
            }
        }

        /// <summary>
        /// A column missing from the table, such as Spread, leaves field at the enum's default
        /// value, and that value is returned instead of an error.
        /// </summary>
        internal static PriceFeedField MapGridColumnToFeedField(PriceListGridColumn column)
        {
            PriceFeedField field;
            s_columnsToFields.TryGetValue(column, out field);
            return field;
        }

        /// <summary>
        /// Columns are appended in the order fields arrive. Only Spread is deduplicated, so a field
        /// repeated in one batch adds its columns again. For example, Bid then TimeToday yields
        /// Bid, Spread, LastUpdated, LastUpdatedDate, with the flag false.
        /// </summary>
        internal static MappedGridColumnsToPriceFields MapUpdatedFeedFieldsToGridColumns(IEnumerable<PriceFeedData> updatedFields)
        {
            List<PriceListGridColumn> updatedColumns = new List<PriceListGridColumn>();
            bool wholeRowAffected = false;

            foreach (PriceFeedData field in updatedFields)
            {
                PriceFeedField feedField = field.Field;
                // FirstFieldId sets the flag but still goes on to the lookup below. It is not
                // among the table's values, so the else branch also sets the flag.
                if (feedField == PriceFeedField.FirstFieldId)
                {
                    wholeRowAffected = true;
                }

                List<PriceListGridColumn> columns;
                if (s_fieldsToColumns.TryGetValue(feedField, out columns))
                {
                    updatedColumns.AddRange(columns);

                    // Bid or Offer also refreshes the derived Spread column. The Contains check
                    // adds Spread only once when both arrive in the same batch.
                    if ((feedField == PriceFeedField.Bid || feedField == PriceFeedField.Offer)
                        && !updatedColumns.Contains(PriceListGridColumn.Spread))
                    {
                        //Spread is a calculated column without a corresponding PriceFeedField - special case
                        updatedColumns.Add(PriceListGridColumn.Spread);
                    }
                }
                else
                {
                    // A field with no grid column cannot be narrowed to specific cells, so the
                    // whole row is flagged instead.
                    wholeRowAffected = true;
                }
            }

            // An empty batch returns an empty column list with the flag false.
            return new MappedGridColumnsToPriceFields(wholeRowAffected, updatedColumns);
        }
    }
}
