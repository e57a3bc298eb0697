
/*
 * Saves and loads control state, optionally under a key prefix; Load returns a success flag.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public interface IControlState
    {
        bool Load(IPersistedDataGetter data, string prefix);

        bool Load(IPersistedDataGetter data);
        void Save(IPersistedDataSetter data, string prefix);
        void Save(IPersistedDataSetter data);
    }
}
