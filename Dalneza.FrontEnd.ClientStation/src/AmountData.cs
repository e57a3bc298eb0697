/*
 * Keeps, for each amount input format, a set of selectable amounts, a default amount, an increment
 * and an increment flag, and answers queries about them. AmountData maps formats to
 * AmountSetupInfo objects. Every per-format getter goes through GetAmountSetupInfo, and when a
 * format has no entry it returns an empty array, 0.0 or false instead of failing. GetNextAmount
 * steps from the current amount to the nearest listed amount above or below it. Both types compare
 * by content rather than by reference, and AmountData checks each of its setups with
 * AmountSetupInfo's value equality.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.Utils;

namespace Dalneza.FrontEnd.ClientStation
{
    public sealed class AmountData : IEquatable<AmountData>
    {
        /// <summary>
        /// The format reported to callers as the current one; it need not have an entry in
        /// _amountSetups, in which case the getters return their fallbacks for it.
        /// </summary>
        private readonly AmountInputFormat _format;

        public AmountInputFormat AmountFormat
        {
            get { return _format; }
        }

        private readonly IDictionary<AmountInputFormat, AmountSetupInfo> _amountSetups = new Dictionary<AmountInputFormat, AmountSetupInfo>();

        /// <summary>
        /// Registers the one setup under Currency whatever format is passed. For example, Empty
        /// below stores its setup under Currency but reports SingleCurrency, so
        /// GetAmounts(SingleCurrency) on Empty returns an empty array.
        /// </summary>
        public AmountData(double[] amounts, double defaultAmount, double increment, bool useIncrement, AmountInputFormat format)
        {
            _amountSetups.Add(AmountInputFormat.Currency, new AmountSetupInfo(amounts, defaultAmount, increment, useIncrement));
            _format = format;
        }

        /// <summary>
        /// The dictionary is kept as given, not copied, so AddAmountSetupInfo and SetDefaultAmount
        /// change the caller's dictionary and its entries too.
        /// </summary>
        public AmountData(IDictionary<AmountInputFormat, AmountSetupInfo> amountSetups, AmountInputFormat defaultFormat)
        {
            _amountSetups = amountSetups;
            _format = defaultFormat;
        }

        /// <summary>
        /// Overwrites the default in every registered setup, not only the one for the current
        /// format, and the change is visible to any other holder of those setup objects.
        /// </summary>
        public void SetDefaultAmount(double defaultAmount)
        {
            foreach(AmountSetupInfo info in _amountSetups.Values)
            {
                info.DefaultAmount = defaultAmount;
            }
        }

        public double[] GetAmounts(AmountInputFormat format)
        {
            AmountSetupInfo info = GetAmountSetupInfo(format);
            if(info != null)
            {
                // Hands out a clone so callers cannot alter the stored list; an empty array is
                // returned as is because it has no elements to alter.
                return (info.Amounts.Length == 0) ? info.Amounts : (double[])info.Amounts.Clone();
            }

            return new double[] { };
        }

        public double GetDefaultAmount(AmountInputFormat format)
        {
            AmountSetupInfo info = GetAmountSetupInfo(format);
            return info != null ? info.DefaultAmount : 0.0;
        }

        public double GetIncrement(AmountInputFormat format)
        {
            AmountSetupInfo info = GetAmountSetupInfo(format);
            return info != null ? info.Increment : 0.0;
        }

        public bool GetUseIncrement(AmountInputFormat format)
        {
            AmountSetupInfo info = GetAmountSetupInfo(format);
            return info != null ? info.UseIncrement : false;
        }

        public void AddAmountSetupInfo(AmountInputFormat format, AmountSetupInfo info)
        {
            _amountSetups[format] = info;
        }

        /// <summary>
        /// Returns null both when the format is missing and when AddAmountSetupInfo stored null for
        /// it, which is why callers test the result for null.
        /// </summary>
        public AmountSetupInfo GetAmountSetupInfo(AmountInputFormat format)
        {
            AmountSetupInfo info = null;
            return _amountSetups.TryGetValue(format, out info) ? info : null;
        }

        /// <summary>
        /// Returns the nearest nonzero listed amount strictly above (increase) or below the current
        /// amount, or the current amount itself if there is none. With amounts {0, 5, 10, 20} and
        /// current 7, increasing gives 10 and decreasing gives 5. Increasing from 20 finds nothing
        /// and returns 20.
        /// </summary>
        public double GetNextAmount(double currentAmount, bool increase, AmountInputFormat format)
        {
            AmountSetupInfo info;
            // The null test on info is needed because AddAmountSetupInfo accepts a null setup.
            double[] amounts = _amountSetups.TryGetValue(format, out info) && info != null ? info.Amounts : null;

            // NaN marks that no candidate has been found yet, since no real amount compares equal
            // to it.
            double nextAmount = double.NaN;

            if(amounts != null)
            {
                foreach(double amount in amounts)
                {
                    // Zero entries are never offered as a step target.
                    if(amount != 0)
                    {
                        if(increase)
                        {
                            if(amount > currentAmount && (double.IsNaN(nextAmount) || amount < nextAmount))
                            {
                                nextAmount = amount;
                            }
                        }
                        else
                        {
                            if(amount < currentAmount && (double.IsNaN(nextAmount) || amount > nextAmount))
                            {
                                nextAmount = amount;
                            }
                        }
                    }
                }
            }

            return double.IsNaN(nextAmount) ? currentAmount : nextAmount;
        }

        #region IEquatable<AmountData> Members

        public bool Equals(AmountData other)
        {
            if (other == null)
                return false;

            return EqualsHelper(this, other);
        }

        #endregion

        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is AmountData))
            {
                return false;    
            }

            return EqualsHelper(this, obj as AmountData);
        }

        public override int GetHashCode()
        {
            // XOR does not depend on order, so the result is the same however the dictionary
            // enumerates its entries.
            int hashCode = _format.GetHashCode();
            foreach (KeyValuePair < AmountInputFormat, AmountSetupInfo> info in _amountSetups)
            {
                hashCode ^= info.GetHashCode();
            }
            return hashCode;
        }

        public static bool operator ==(AmountData a, AmountData b)
        {
            // object.Equals returns true for two nulls and false for exactly one null before it
            // calls the overridden Equals, so these operators never dereference null.
            return object.Equals(a, b);
        }

        public static bool operator !=(AmountData a, AmountData b)
        {
            return !object.Equals(a, b);
        }

        /// <summary>
        /// Since the counts are equal and every key of A is found in B, the two key sets are
        /// identical. The format and all per-format setups must then match.
        /// </summary>
        private static bool EqualsHelper(AmountData dataA, AmountData dataB)
        {
            if (ReferenceEquals(dataA, dataB))
            {
                return true;
            }

            if (dataA._format != dataB._format)
            {
                return false;
            }

            if (dataA._amountSetups.Count != dataB._amountSetups.Count)
            {
                return false;
            }

            if (dataA._amountSetups.Count > 0)
            {
                foreach (AmountInputFormat format in dataA._amountSetups.Keys)
                {
                    AmountSetupInfo info1 = dataA._amountSetups[format];
                    AmountSetupInfo info2;

                    if (!dataB._amountSetups.TryGetValue(format, out info2))
                    {
                        return false;
                    }

                    // This operator compares setups by value, so separately built setups with
                    // equal contents pass, and two null entries also count as equal.
                    if (info1 != info2)
                    {
                        return false;
                    }
                }
            }
            
            return true;
        }

        public static readonly AmountData Empty = new AmountData(null, 0, 0, false, AmountInputFormat.SingleCurrency);
    }

    public class AmountSetupInfo : IEquatable<AmountSetupInfo>
    {
        public AmountSetupInfo(double[] amounts, double defaultAmount, double increment, bool useIncrement)
        {
            // Null becomes an empty array, so Amounts is never null and GetAmounts and
            // GetNextAmount can read it directly.
            Amounts = amounts ?? new double[] { };
            DefaultAmount = defaultAmount;
            Increment = increment;
            UseIncrement = useIncrement;
        }

        public double[] Amounts { get; private set; }
        public double DefaultAmount { get; set; }
        public double Increment { get; set; }
        public bool UseIncrement { get; set; }

        #region IEquatable<AmountSetupInfo> members

        public bool Equals(AmountSetupInfo other)
        {
            if (other == null)
            {
                return false;
            }

            return EqualsHelper(this, other);
        }

        #endregion

        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is AmountSetupInfo))
            {
                return false;
            }

            return EqualsHelper(this, obj as AmountSetupInfo);
        }

        public override int GetHashCode()
        {
            // Amounts is left out of the hash, but equal objects still hash alike because equality
            // also requires the three scalar fields to match.
            return DefaultAmount.GetHashCode() ^ Increment.GetHashCode() ^ UseIncrement.GetHashCode();
        }

        public static bool operator ==(AmountSetupInfo a, AmountSetupInfo b)
        {
            return object.Equals(a, b);
        }

        public static bool operator !=(AmountSetupInfo a, AmountSetupInfo b)
        {
            return !object.Equals(a, b);
        }

        private static bool EqualsHelper(AmountSetupInfo dataA, AmountSetupInfo dataB)
        {
            if (ReferenceEquals(dataA, dataB))
            {
                return true;
            }

            // Doubles are compared exactly, so 0.1 + 0.2 does not equal a stored 0.3.
            if (dataA.DefaultAmount != dataB.DefaultAmount)
            {
                return false;
            }

            if (dataA.UseIncrement != dataB.UseIncrement)
            {
                return false;
            }

            if (dataA.Increment != dataB.Increment)
            {
                return false;
            }

            if (Algorithms.ArrayEquals(dataA.Amounts, dataB.Amounts) == false)
            {
                return false;
            }

            return true;
        }
    }
}
