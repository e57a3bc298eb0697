using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// A text in several languages, keyed by language code (culture name, e.g. "en-US").
    /// </summary>
    [Serializable]
    public class MultiLanguageString
    {
        private readonly Dictionary<string, string> _strings = new Dictionary<string, string>();

        public Dictionary<string, string> Strings
        {
            get { return _strings; }
        }

        /// <summary>
        /// The text in the current UI language; when there is none, the first text stored, or empty.
        /// Setting stores the text for the current UI language.
        /// </summary>
        public string Text
        {
            get
            {
                string text;
                if (_strings.TryGetValue(CultureInfo.CurrentUICulture.Name, out text))
                    return text;
                return _strings.Values.FirstOrDefault() ?? string.Empty;
            }
            set { _strings[CultureInfo.CurrentUICulture.Name] = value; }
        }

        /// <summary>
        /// Writes one value per language, named <paramref name="prefix"/> + language code, plus the
        /// list of codes.
        /// </summary>
        public void Serialize(string prefix, SerializationInfo info)
        {
            info.AddValue(prefix + "Codes", _strings.Keys.ToArray());
            foreach (var pair in _strings)
            {
                info.AddValue(prefix + pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Reads the values written by <see cref="Serialize"/> for the stored codes and the given
        /// <paramref name="languageCodes"/>; missing values are skipped silently.
        /// </summary>
        public void DeSerialize(string prefix, SerializationHandler serializationHandler, IEnumerable<string> languageCodes)
        {
            _strings.Clear();
            var codes = serializationHandler.GetValue(prefix + "Codes", new string[0], SerializationHandler.MissingValueLogAction.Silent);
            foreach (var code in codes.Concat(languageCodes ?? Enumerable.Empty<string>()).Distinct())
            {
                var text = serializationHandler.GetValue<string>(prefix + code, null, SerializationHandler.MissingValueLogAction.Silent);
                if (text != null)
                    _strings[code] = text;
            }
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
