/*
 * There are three outcomes, 0 to 2. None and Failed are aliases, so the default is NotTaken.
 */
using System;

namespace Dalneza.Mits2.Communication
{
    [Serializable]
    public enum ProductAppropriatenessTestPassed
    {
        NotTaken = 0,
        NotPassed = 1,
        Passed = 2,
        None = NotTaken,
        Failed = NotPassed,
    }
}
