/*
 * Writes persisted settings by string id. Its overloads match IPersistedDataGetter type for type,
 * so each value written here has a matching read overload.
 */
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public interface IPersistedDataSetter
    {
        void SetValue(string id, bool newValue);
        void SetValue(string id, bool? newValue);
        void SetValue(string id, System.DateTime newValue);
        void SetValue(string id, double newValue);
        void SetValue(string id, int newValue);
        void SetValue(string id, long newValue);
        /// <summary>
        /// A bare null argument is ambiguous between the reference-type overloads, so a caller must
        /// cast it.
        /// </summary>
        void SetValue(string id, string newValue);
        void SetValue(string id, InstrumentPersistData newValue);

        void SetValue(string id, bool[] newValue);
        void SetValue(string id, System.DateTime[] newValue);
        void SetValue(string id, double[] newValue);
        void SetValue(string id, int[] newValues);
        void SetValue(string id, long[] newValue);
        void SetValue(string id, string[] newValue);

        /// <summary>
        /// The struct constraint accepts any value type, not only enums.
        /// </summary>
        void SetEnumValue<T>(string id, T newValue)
            where T : struct;
    }
}
