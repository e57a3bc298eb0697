/*
 * Specializes the reader for InstrumentBaseData. Each new object gets the cache part's instrument
 * types before its children are read, and subclasses get a helper that turns a keyword string into
 * a list.
 */
using System;
using System.Collections.Generic;

using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients.Instruments
{
    internal abstract class CommonInstrumentBaseDataReader : BaseDataReader<InstrumentBaseData>
    {
        public CommonInstrumentBaseDataReader(InstrumentBuilder.InstrumentCacheInputData icid)
            : base(icid)
        {
        }

        protected override InstrumentBaseData CreateDataObject(InstrumentTypes instrumentTypes)
        {
            InstrumentBaseData data = new InstrumentBaseData();
            data.InstrumentTypes = instrumentTypes;
            return data;
        }
        /// <summary>
        /// Returns null for a null or empty string, and also when conversion throws
        /// ArgumentOutOfRangeException, which is logged only if a log is available.
        /// </summary>
        protected List<string> CreateInstrumentKeywords(string data)
        {
            List<string> keywords = null;
            if (!string.IsNullOrEmpty(data))
            {
                try
                {
                    keywords = new List<string>(
                        CollectionStringConverter<string>.ConvertFromSemiColonString(data, Convert.ToString));
                }
                catch (ArgumentOutOfRangeException ax)
                {
                    if (Log != null)
                    {
                        Log.Error("Error reading instrument keywords : ", ax);
                    }
                }
            } return keywords;
        }
    }
}
