/*
 * Names the value type of a setting; Unknown is the default zero value.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration
{
    internal enum SettingsType
    {
        Unknown,
        Boolean,
        DateTime,
        Double,
        Int16,
        Int32,
        Int64,
        Single,
        String
    }
}
