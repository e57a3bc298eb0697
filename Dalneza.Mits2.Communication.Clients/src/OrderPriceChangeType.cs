/*
 * Kinds of order price change, with one member whose ComAliasName attribute gives its COM-side
 * name.
 */
using System;
using System.Runtime.InteropServices;

namespace Dalneza.Mits2.Communication.Clients {
    [Serializable]
    // ReSharper disable once InconsistentNaming
    public enum OrderPriceChangeType {
        [ComAliasName("ClmOPCTrailingStopMoved")]
        TrailingStopMoved = 0x0001
    }
}
