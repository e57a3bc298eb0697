using System;

namespace Dalneza.Mits2.Communication
{
    [Flags]
    public enum OrderRelationTypes
    {
        None        = 0,
        IfDone      = 0x1,
        Oco         = 0x2,
        PositionOco = 0x4,
        PositionClose = 0x8,
        IfDoneOco      = IfDone | Oco,
        /// <summary>
        /// All is 0x7 and leaves out PositionClose (0x8). IfDoneOco is 0x3.
        /// </summary>
        All         = IfDone | Oco | PositionOco,
        Dependent = IfDone,
        OCO = Oco,
        OneCancelOrder = Oco,
        Related = PositionOco,
        CreateRelatedPositionClose = PositionClose,
        DependentRelated = 0x10,
        CreateNew = 0x20,
        /// <summary>The orders form's names for the relations its radio buttons offer: the OCO pair and the if-done orders.</summary>
        CreateIfDoneIfTouched2 = Oco,
        CreateIfDoneOco1TradingBot = IfDone,
        Exclusive = 0x100,
        Is = 0x200,
        PositionCloseOpposite = PositionClose,
        PositionOppositeStop = PositionOco,
        /// <summary>
        /// The forex ticket's names for the relations of related orders (mask 5, as the CFD ticket tests):
        /// the order triggered by a fill (OTC) and the orders cancelling each other on the position (OC).
        /// </summary>
        OTC = IfDone,
        OC = PositionOco,
    }
}
