/*
 * A strategy definition identified by Id, whose legs are built through the
 * IStrategyDefinitionCreator interface from parallel lists with one entry per leg and then kept
 * sorted by leg number. Until legs are created, Legs is null and Initialized reports false.
 */
using System;
using System.Collections.Generic;

namespace Dalneza.Mits2.Communication.Clients.Internal
{
    public sealed class StrategyDefinition: IStrategyDefinition, IStrategyDefinitionCreator
    {
        /// <summary>
        /// Represents unknown/invalid <see cref="IStrategyDefinition"/> object.
        /// </summary>
        public static readonly IStrategyDefinition Empty = new StrategyDefinition(-1);

        /// <summary>
        /// Legs stays null until CreateLegs succeeds; -1 is the Id used by the Empty instance.
        /// </summary>
        public StrategyDefinition(int id)
        {
            this.Id = id;
        }

        public int Id { get; private set; }

        /// <summary>
        /// Gets a value indicating whether or not the <see cref="StrategyDefinition"/> object
        /// is valid (initialized with valid information).
        /// </summary>
        public bool Initialized
        {
            get { return Legs != null; }
        }

        public List<IStrategyLeg> Legs { get; private set; }

        /// <summary>
        /// This is an explicit implementation, so it can be called only through an
        /// IStrategyDefinitionCreator reference. Entry i of each list describes leg i; buySells
        /// entries are matched case-insensitively against B and S, with anything else giving
        /// Undefined, and each entry must be non-null because StrategyLeg calls ToUpperInvariant on
        /// it.
        /// </summary>
        void IStrategyDefinitionCreator.CreateLegs(List<int> numbers, List<int> uics, List<int> types, List<int> quantities, List<string> buySells)
        {
            if (numbers == null)
                throw new ArgumentNullException("numbers");
            if (uics == null)
                throw new ArgumentNullException("uics");
            if (types == null)
                throw new ArgumentNullException("types");
            if (quantities == null)
                throw new ArgumentNullException("quantities");
            if (buySells == null)
                throw new ArgumentNullException("buySells");

            // All five counts must be equal; a mismatch or an empty set throws before Legs is
            // touched, so any earlier legs remain.
            if (numbers.Count == uics.Count && uics.Count == types.Count && types.Count == quantities.Count &&
                quantities.Count == buySells.Count)
            {
                if (numbers.Count == 0)
                    throw new InvalidOperationException("No elements to create legs from.");

                // A successful call replaces any previous legs with a new list.
                this.Legs = new List<IStrategyLeg>();
                for (int i = 0; i < numbers.Count; i++)
                {
                    Legs.Add(new StrategyLeg(numbers[i], uics[i], (InstrumentTypes) types[i], quantities[i], buySells[i], OpenCloseType.Undefined));
                }

            }
            else
            {
                throw new InvalidOperationException("Wrong number of elements used to construct StategyDefinition. No legs created."); 
            }

            // Sorting uses StrategyLeg.CompareTo, which orders legs by ascending Number; for
            // example, legs numbered 2, 0, 1 end up in the order 0, 1, 2.
            if (this.Legs != null && this.Legs.Count > 1)
                this.Legs.Sort();               
        }
    }
}
