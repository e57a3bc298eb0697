/*
 * Reads persisted settings by string id. There is one GetValue overload for each stored type, and
 * each takes a default value. The static type of the default chooses which overload, and so which
 * type, is read.
 */
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public interface IPersistedDataGetter
    {
        bool HasValues();

        bool GetValue(string id, bool defaultValue);
        /// <summary>
        /// A bare null default is ambiguous between this overload, the string,
        /// InstrumentPersistData and array overloads, so a caller must cast it.
        /// </summary>
        bool? GetValue(string id, bool? defaultValue);
        System.DateTime GetValue(string id, System.DateTime defaultValue);
        double GetValue(string id, double defaultValue);
        int GetValue(string id, int defaultValue);
        long GetValue(string id, long defaultValue);
        string GetValue(string id, string defaultValue);
        /// <summary>
        /// This is the only overload that takes no default value.
        /// </summary>
        string GetValue(string id);
        InstrumentPersistData GetValue(string id, InstrumentPersistData defaultValue);

        bool[] GetValue(string id, bool[] defaultValues);
        System.DateTime[] GetValue(string id, System.DateTime[] defaultValues);
        double[] GetValue(string id, double[] defaultValues);
        int[] GetValue(string id, int[] defaultValues);
        long[] GetValue(string id, long[] defaultValues);
        string[] GetValue(string id, string[] defaultValues);

        /// <summary>
        /// The struct constraint accepts any value type, not only enums.
        /// </summary>
        T GetEnumValue<T>(string id, T defaultValue)
            where T : struct;
    }
}
