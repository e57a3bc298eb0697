/*
 * Carries the new language code to handlers of a language change; the code is fixed at
 * construction.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    public class LanguageChangedEventArgs : EventArgs
    {
        public LanguageChangedEventArgs(string languageCode)
        {
            LanguageCode = languageCode;
        }

        public string LanguageCode { get; private set; }
    }
}
