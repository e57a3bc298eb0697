/*
 * Takes leg attributes as five separate lists of numbers, uics, types, quantities and buy/sell
 * strings.
 */
using System.Collections.Generic;

namespace Dalneza.Mits2.Communication.Clients.Internal
{
    internal interface IStrategyDefinitionCreator
    {
        void CreateLegs(List<int> numbers, List<int> uics, List<int> types, List<int> quantities, List<string> buySells);
    }
}
