/*
 * Byte-backed serializable enum of five raw data type codes, 0 to 4.
 */
using System;

namespace Dalneza.Mits2.Communication
{
    [Serializable]
    public enum RawAlgorithmicDataType : byte
    {
        None = 0,
        Integer = 1,
        Float = 2,
        Char = 3,
        String = 4
    }
}
