/*
 * Carries the state of one parameter range check: the value tested, its lower and upper bounds as
 * comparables, and the bound texts shown for display.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels
{
    public class ParameterValidationStateInfo
    {
        public IComparable ActualValue { get; set; }
        public IComparable MinValue { get; set; }
        public IComparable MaxValue { get; set; }
        public string DisplayMin { get; set; }
        public string DisplayMax { get; set; }

        /// <summary>
        /// Bound texts become empty rather than null, so readers after a reset still get a string.
        /// </summary>
        public void Reset()
        {
            ActualValue = null;
            MinValue = null;
            MaxValue = null;
            DisplayMin = string.Empty;
            DisplayMax = string.Empty;
        }
    }
}
