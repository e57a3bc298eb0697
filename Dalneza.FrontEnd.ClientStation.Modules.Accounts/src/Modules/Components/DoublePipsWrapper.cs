namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    using System;

    /// <summary>
    /// Pips value wrapper. Provides values rounded to zero decimals.
    /// </summary>
    /// <typeparam name="T">Type of model item wrapped by wrapper.</typeparam>
    public class DoublePipsWrapper<T> : DoublePriceWrapper<T>
        where T: IInstrumentPriceFormattingAware
    {
        /// <summary>
        /// Both decimal counts are fixed at zero, so pips always show as whole numbers, e.g. 12.7
        /// displays as 13.
        /// </summary>
        public DoublePipsWrapper(T modelItem, Func<T, double> accessor)
            : base(modelItem, accessor, null, null, null)
        {
        }

        /// <summary>
        /// Number of model decimals.
        /// </summary>
        public override int Decimals
        {
            get { return 0; }
        }

        /// <summary>
        /// Number of decimals for UI.
        /// </summary>
        public override int DisplayDecimals
        {
            get { return 0; }
        }
    }
}
