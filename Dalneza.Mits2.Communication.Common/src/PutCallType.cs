/*
 * The codes are None 0, Put 1 and Call 2. Only Put and Call carry COM alias names, and every later
 * name aliases one of the three.
 */
using System;
using System.Runtime.InteropServices;

namespace Dalneza.Mits2.Communication
{
    [Serializable]
    public enum PutCallType
    {
        None = 0,
        [ComAliasName("ClmPut")]
        Put = 1,
        [ComAliasName("ClmCall")]
        Call = 2,
        CALL = Call,
        PUT = Put,
        NotSet = None,
        Undefined = None,
        Unknown = None,
        NA = None,
        Invalid = None,
        InvalidPutCall = None,
    }
}
