/*
 * There are three implicit codes, Auto 0, Manual 1 and ProxyDisabled 2, and every other name
 * aliases one of them, so the default is Auto and reordering the first three changes stored
 * values.
 */
using System;

namespace Dalneza.Mits2.Communication
{
    [Serializable]
    public enum ProxyDetectionMethod
    {
        Auto,
        Manual,
        ProxyDisabled,
        Automatic = Auto,
        IEProxy = Auto,
        UseIEProxy = Auto,
        UseProxySettings = Manual,
        ProvidedProxy = Manual,
        Disabled = ProxyDisabled,
        Never = ProxyDisabled,
        Off = ProxyDisabled,
    }
}
