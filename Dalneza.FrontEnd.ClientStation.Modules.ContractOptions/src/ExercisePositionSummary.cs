/*
 * Builds the multi-line text that summarises an option exercise. The text has an optional
 * position/account line, then the lots being exercised, then the underlying amount at the strike
 * price. BuildFromPosition picks the individual or net layout from the runtime type of the
 * position data. Every Add* helper appends to the one StringBuilder, so call order fixes the line
 * order.
 */
using System.Text;
using Dalneza.Mits2.Communication;
using Dalneza.FrontEnd.ClientStation.Properties;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public static class ExercisePositionSummary
    {
        /// <summary>
        /// Only the two known position data types produce text; any other implementation of
        /// IExercisePositionData gives an empty string.
        /// </summary>
        public static string BuildFromPosition(IExercisePositionData positionData, double exerciseLots, double underlyingAmount)
        {
            if (positionData is ExerciseIndividualPositionData exerciseIndividualPositionData)
            {
                return BuildFromIndividualPosition(exerciseIndividualPositionData, exerciseLots, underlyingAmount);
            }

            if (positionData is ExerciseNetPositionData exerciseNetPositionData)
            {
                return BuildFromNetPosition(exerciseNetPositionData, exerciseLots, underlyingAmount);
            }

            return string.Empty;
        }

        /// <summary>
        /// Gives "PositionId | Account", a line break, the exercise line, a line break and the
        /// underlying line. No line break follows the last line.
        /// </summary>
        public static string BuildFromIndividualPosition(ExerciseIndividualPositionData exerciseIndividualPositionData, double exerciseLots, double underlyingAmount)
        {
            var stringBuilder = new StringBuilder();
            AddPositionId(stringBuilder, exerciseIndividualPositionData.PositionId);
            AddSeparator(stringBuilder);
            AddAccountId(stringBuilder, exerciseIndividualPositionData.Account);
            AddLineBreak(stringBuilder);
            AddExerciseDetails(stringBuilder, exerciseIndividualPositionData, exerciseLots);
            AddLineBreak(stringBuilder);
            AddUnderlyingDetails(stringBuilder, exerciseIndividualPositionData, underlyingAmount);

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Same layout as the individual summary, but the first line holds only the account,
        /// because net position data carries no position id here.
        /// </summary>
        public static string BuildFromNetPosition(ExerciseNetPositionData exerciseNetPositionData, double exerciseLots, double underlyingAmount)
        {
            var stringBuilder = new StringBuilder();
            AddAccountId(stringBuilder, exerciseNetPositionData.Account);
            AddLineBreak(stringBuilder);
            AddExerciseDetails(stringBuilder, exerciseNetPositionData, exerciseLots);
            AddLineBreak(stringBuilder);
            AddUnderlyingDetails(stringBuilder, exerciseNetPositionData, underlyingAmount);

            return stringBuilder.ToString();
        }

        static void AddPositionId(StringBuilder stringBuilder, int positionId)
        {
            stringBuilder.AppendFormat(ClientStation.Strings.PositionId1, positionId);
        }

        static void AddAccountId(StringBuilder stringBuilder, string account)
        {
            stringBuilder.AppendFormat(ClientStation.Strings.Account1, account);
        }

        static void AddExerciseDetails(StringBuilder stringBuilder, IExercisePositionData exercisePositionData, double lots)
        {
            stringBuilder.AppendFormat(Strings.ExerciseSummary2, FormatLots(lots), exercisePositionData.Instrument.Description);
        }

        /// <summary>
        /// A call uses the delivery text; a put, or any other trade type, uses the supply text.
        /// Both take the amount with its lot word, the underlying description and the strike price
        /// formatted for the underlying instrument.
        /// </summary>
        static void AddUnderlyingDetails(StringBuilder stringBuilder, IExercisePositionData exercisePositionData, double amount)
        {
            if (exercisePositionData.Instrument.ContractOptionTradeType == PutCallType.Call)
            {
                stringBuilder.AppendFormat(Strings.DeliverySummary3, FormatLots(amount), exercisePositionData.UnderlyingInstrument.Description, Formatting.FormatStrikePrice(exercisePositionData.StrikePrice, exercisePositionData.UnderlyingInstrument));
            }
            else
            {
                stringBuilder.AppendFormat(Strings.SupplySummary3, FormatLots(amount), exercisePositionData.UnderlyingInstrument.Description, Formatting.FormatStrikePrice(exercisePositionData.StrikePrice, exercisePositionData.UnderlyingInstrument));
            }
        }

        /// <summary>
        /// The singular word is chosen when lots is almost equal to 1.0 by MathHelper.AlmostEqual2.
        /// For example, 1.0 gives the amount followed by Strings.Lot, and 2.5 gives the amount
        /// followed by Strings.Lots.
        /// </summary>
        static string FormatLots(double lots)
        {
            var sLots = MathHelper.AlmostEqual2(lots, 1.0D, 10) ? ClientStation.Strings.Lot : ClientStation.Strings.Lots;
            return string.Format("{0} {1}", Formatting.FormatAmount(lots), sLots);
        }

        static void AddLineBreak(StringBuilder stringBuilder)
        {
            stringBuilder.AppendLine();
        }

        static void AddSeparator(StringBuilder stringBuilder)
        {
            stringBuilder.Append(" | ");
        }
    }
}
