/*
 * Exposes a single read-only typed value belonging to a row.
 */
namespace Dalneza.FrontEnd.ClientStation
{
    public interface IDataRowInfo<TValue>
    {
        TValue Value { get; }
    }
}
