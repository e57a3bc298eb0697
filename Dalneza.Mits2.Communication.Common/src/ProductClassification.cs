/*
 * Codes run from -1 to 3. Normal aliases Retail (0), so the default is Retail, not NotApplicable
 * (-1).
 */
using System;

namespace Dalneza.Mits2.Communication
{
    [Serializable]
    public enum ProductClassification
    {
        NotApplicable = -1,
        Retail = 0,
        Professional = 1,
        EligibleCounterpart = 2,
        Normal = Retail,
        Bespoke = 3,
    }
}
