/*
 * Pairs an instrument record with an enabled flag for the multi-selection control. Equality and
 * hashing depend only on the instrument, so items that differ only in Enabled compare equal.
 */
using System;
using System.Globalization;

using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls.MultiSelection
{
    /// <summary>
    /// Represents Instrument in MultiSelectionControl
    /// </summary>
    public class InstrumentItemData : Interfaces.Items.IMultiSelectionInstrumentItem
    {
        #region [. ctor() .]
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="instrumentPersistData"></param>
        /// <param name="enabled"></param>
        public InstrumentItemData(InstrumentPersistData instrumentPersistData, bool enabled)
        {
            InstrumentPersistData = instrumentPersistData;
            Enabled = enabled;
        }
        #endregion

        #region [. public properties .]
        /// <summary>
        /// Represents instrument.
        /// </summary>
        public InstrumentPersistData InstrumentPersistData { get; private set; }

        /// <summary>
        /// True - instrument is enabled.
        /// False - instrument is disabled.
        /// </summary>
        public bool Enabled { get; private set; }
        #endregion

        #region [. overriden .]
        public override string ToString()
        {
            // The invariant culture keeps the text independent of the user's locale, and a null
            // instrument formats as an empty string.
            return string.Format(CultureInfo.InvariantCulture, "{0}", InstrumentPersistData);
        }

        public override bool Equals(object obj)
        {
            if (null == obj) return false;
            // Requiring the exact same type means a derived-class instance never equals a base
            // instance.
            if (GetType() != obj.GetType()) return false;

            InstrumentItemData data = (InstrumentItemData)obj;

            // This is reference comparison unless InstrumentPersistData overloads its own !=
            // operator.
            if (this.InstrumentPersistData != data.InstrumentPersistData) return false;

            return true;
        }

        public override int GetHashCode()
        {
            // Hashing the same field that Equals compares gives equal items equal hashes.
            return this.InstrumentPersistData.GetHashCode();
        }

        public static bool operator ==(InstrumentItemData itemData1, InstrumentItemData itemData2)
        {
            // Object.Equals returns true for two nulls and false for one null, otherwise it calls
            // Equals. Using == here instead would recurse.
            return Object.Equals(itemData1, itemData2);
        }
        public static bool operator !=(InstrumentItemData itemData1, InstrumentItemData itemData2)
        {
            return !Object.Equals(itemData1, itemData2);
        }
        #endregion
    }
}
