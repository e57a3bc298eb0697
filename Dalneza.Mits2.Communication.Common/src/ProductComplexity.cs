/*
 * Codes run from 0 to 2. NonComplex aliases Simple (1), and the default is None.
 */
using System;

namespace Dalneza.Mits2.Communication
{
    [Serializable]
    public enum ProductComplexity
    {
        None = 0,
        Simple = 1,
        Complex = 2,
        NonComplex = Simple,
    }
}
