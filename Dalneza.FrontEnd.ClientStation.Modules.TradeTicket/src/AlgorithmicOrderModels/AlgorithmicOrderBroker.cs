/*
 * Gives an algorithmic order broker value equality based only on its Name. Two brokers are equal
 * when their names match exactly. Every equality entry point (both Equals overloads and both
 * operators) goes through EqualsHelper, and GetHashCode hashes the same Name, so instances behave
 * consistently as dictionary keys.
 */
using System;
using System.Diagnostics;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;

namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels
{
    [DebuggerDisplay("Name={Name}")]
    public class AlgorithmicOrderBroker : IAlgorithmicOrderBroker, IEquatable<IAlgorithmicOrderBroker>
    {
        /// <summary>
        /// Name is the only identity used by equality and hashing. In the shown code it is assigned
        /// only in the constructor.
        /// </summary>
        public string Name { get; private set; }

        public AlgorithmicOrderBroker(string name)
        {
            Name = name;
        }

        #region Equals

        public bool Equals(IAlgorithmicOrderBroker other)
        {
            if (other == null)
                return false;

            return EqualsHelper(this, other);
        }

        /// <summary>
        /// Unlike the typed Equals, this overload returns false for any IAlgorithmicOrderBroker
        /// that is not an AlgorithmicOrderBroker, even when the names match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            var other = obj as AlgorithmicOrderBroker;
            if (other == null)
                return false;

            return EqualsHelper(this, other);
        }

        public static bool operator ==(AlgorithmicOrderBroker a, AlgorithmicOrderBroker b)
        {
            return EqualsHelper(a, b);
        }

        public static bool operator !=(AlgorithmicOrderBroker a, AlgorithmicOrderBroker b)
        {
            return !EqualsHelper(a, b);
        }

        /// <summary>
        /// Null and empty names both hash to 0. That stays consistent with equality because equal
        /// names always produce equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 0;
            if (!string.IsNullOrEmpty(Name))
                hash = Name.GetHashCode();
            return hash;
        }

        /// <summary>
        /// The parameters are interface-typed, so the == and != null checks below compare
        /// references and never re-enter the operator overloads. When both arguments are null,
        /// ReferenceEquals returns true.
        /// </summary>
        public static bool EqualsHelper(IAlgorithmicOrderBroker dataA, IAlgorithmicOrderBroker dataB)
        {
            if (dataA == null && dataB != null)
                return false;

            if (dataA != null && dataB == null)
                return false;

            if (ReferenceEquals(dataA, dataB))
                return true;

            // String != is ordinal and case-sensitive, so "VWAP" and "vwap" are different brokers.
            if (dataA.Name != dataB.Name)
                return false;

            return true;
        }

        #endregion
    }
}
