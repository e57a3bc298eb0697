/*
 * Carries the new locale code to handlers of a locale change; it is fixed at construction.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    public class LocaleChangedEventArgs : EventArgs
    {
        public LocaleChangedEventArgs(string localeCode)
        {
            LocaleCode = localeCode;
        }

        public string LocaleCode { get; private set; }
    }
}
