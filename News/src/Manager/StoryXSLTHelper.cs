/*
 * Holds per-story lookup state that an XSLT stylesheet queries through extension-object calls
 * while it renders a story. The constructor fills a case-insensitive map from asset keys to
 * translated instrument descriptions, running the translator on the synchronizing object when one
 * is given. Each description getter removes the entry it returns, so the matching IsValid check is
 * false for that key afterwards. The region, sector and subject maps belong to the story itself
 * and are changed on it directly, as is its title.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.XPath;
using System.Diagnostics.CodeAnalysis;

using News.Common;

namespace News.Manager
{
    public class StoryXSLTHelper
    {
        private Story _story;
        private Dictionary<string, string> _instrumentDescriptionMap;
        private Dictionary<string, string> _displayStrings;

        public StoryXSLTHelper(Story story, InstrumentTranslator translator, Dictionary<string, string> displayStrings, ISynchronizeInvoke synchronizingObject)
        {
            _story = story;
            _displayStrings = displayStrings;
            // Instrument codes match regardless of case; with no translator the map stays empty
            // and no instrument is valid.
            _instrumentDescriptionMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            if (translator != null)
            {
                if (synchronizingObject != null)
                {
                    // Invoke waits for Initialise to finish, so the map is complete before the
                    // constructor returns.
                    synchronizingObject.Invoke(new InitialiseMethod(Initialise), new object[] { translator });
                }
                else
                {
                    Initialise(translator);
                }
            }
        }

        delegate void InitialiseMethod(InstrumentTranslator instrumentTranslator);
        void Initialise(InstrumentTranslator instrumentTranslator)
        {
            if (_story != null && _story.AssetMap != null)
            {
                foreach (KeyValuePair<string, string> entry in _story.AssetMap)
                {
                    // Only assets whose translation is non-empty are stored, so each stored
                    // description is non-empty.
                    string translated = instrumentTranslator(entry.Value);
                    if (!String.IsNullOrEmpty(translated))
                    {
                        _instrumentDescriptionMap[entry.Key] = translated;
                    }
                }
            }
        }

        public string GetString(string key)
        {
            string value;
            _displayStrings.TryGetValue(key, out value);
            // A missing key yields an empty string rather than null.
            return value ?? "";
        }

        public static string FixCode(string value)
        {
            // Keeps the text before the first '#': "ABC#1" gives "ABC", and a value without '#'
            // comes back whole.
            return value.Split('#')[0] ?? "";
        }

        public bool IsValidInstrument(string instrument)
        {
            return _instrumentDescriptionMap.ContainsKey(instrument);
        }

        public bool HasInstruments()
        {
            // Counts the story's raw asset map, so this can be true while no instrument has a
            // translated description.
            return _story.AssetMap.Count > 0;
        }

        public string GetInstrument(string instrumentCode)
        {
            // The indexer throws for an unknown code, so callers check IsValidInstrument first.
            return _instrumentDescriptionMap[instrumentCode] ?? "";
        }

        public bool HasReportLink()
        {
            return !String.IsNullOrEmpty(_story.PDFServiceURL);
        }

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public string GetReportLink()
        {
            // The current tick count makes each call return a different URL.
            return _story.PDFServiceURL + _story.Id + "&tick=" + DateTime.Now.Ticks;
        }

        public string GetInstrumentDescription(string instrumentCode)
        {
            // Throws if the code is absent, including after an earlier call removed it.
            string description = _instrumentDescriptionMap[instrumentCode];

            if (!String.IsNullOrEmpty(description))
            {
                // remove this instrument from the list so we don't display it again.
                _instrumentDescriptionMap.Remove(instrumentCode);
                // Takes the text before the first space and splits it on backslashes;
                // "A\B\Big_Co\XYZ more" gives "Big Co" followed by "(XYZ)" inside left-to-right
                // marks, while fewer than four parts return the full description.
                string[] tokens = description.Split(' ')[0].Split('\\');
                if (tokens.Length > 3)
                    return tokens[2].Replace('_', ' ') + " \u200E(" + tokens[3] + ")\u200E";
                else
                    return description;  // what the heck is it - just return what we were given
            }

            return "";
        }

        public string ProcessTitle(string title)
        {
            // Writes the title the stylesheet passes back onto the story, so after the transform
            // Story.Title holds it.
            _story.Title = title;
            return title;
        }

        // Region
        #region Region

        public bool IsValidRegion(string region)
        {
            return _story.RegionMap.ContainsKey(region);
        }

        public bool HasRegions()
        {
            return _story.RegionMap.Count > 0;
        }

        public string GetRegionDescription(string region)
        {
            // Throws for a missing region; the removal changes the story's own map, so HasRegions
            // afterwards counts only regions not yet shown.
            string description = _story.RegionMap[region];
            _story.RegionMap.Remove(region);
            return description ?? "";
        }

        #endregion

        // Sector
        #region Sector

        public bool IsValidSector(string sector)
        {
            return _story.SectorMap.ContainsKey(sector);
        }
        public bool HasSectors()
        {
            return _story.SectorMap.Count > 0;
        }

        public string GetSectorDescription(string sector)
        {
            // Same as regions: throws for a missing key and removes the entry from the story's
            // map.
            string description = _story.SectorMap[sector];
            _story.SectorMap.Remove(sector);
            return description ?? "";
        }

        #endregion

        /////////////////////////////////////////
        // Subject
        #region Subject

        public bool IsValidSubject(string subject)
        {
            return _story.SubjectMap.ContainsKey(subject);
        }
        public bool HasSubjects()
        {
            return _story.SubjectMap.Count > 0;
        }

        public string GetSubjectDescription(string subject)
        {
            // Same as regions: throws for a missing key and removes the entry from the story's
            // map.
            string description = _story.SubjectMap[subject];
            _story.SubjectMap.Remove(subject);
            return description ?? "";
        }

        #endregion
    }



}
