/*
 * Describes a strategy by its id, its list of legs and an Initialized flag.
 */
using System.Collections.Generic;

namespace Dalneza.Mits2.Communication.Clients.Internal
{
    public interface IStrategyDefinition
    {
        int Id { get; }
        List<IStrategyLeg> Legs { get; }
        bool Initialized { get; }
    }
}
