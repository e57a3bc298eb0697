/*
 * Serializable language codes 1 to 3 with COM alias names; no member is 0, so
 * default(LanguageType) has no name.
 */
using System;
using System.Runtime.InteropServices;

namespace Dalneza.Mits2.Communication.Clients
{
    [Serializable] public enum LanguageType
    {
        [ComAliasName("ClmLangEnglish")]        LangEnglish = 1,
        [ComAliasName("ClmLangPortuguese")]     LangPortuguese = 2,
        [ComAliasName("ClmLangGerman")]         LangGerman = 3
    }
}
