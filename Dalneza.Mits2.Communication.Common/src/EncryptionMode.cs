/*
 * Connection encryption codes run from 0 to 2, and every later name is an alias of one of them.
 */
using System;

namespace Dalneza.Mits2.Communication
{
    [Serializable]
    public enum EncryptionMode
    {
        None    = 0,
        MitsRC4 = 1,
        Tls     = 2,
        NONE = None,
        SSL = Tls,
        TLS12 = Tls,
        TLS = MitsRC4,
        Standard = MitsRC4,
    }
}
