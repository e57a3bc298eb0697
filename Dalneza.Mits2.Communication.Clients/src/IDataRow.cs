/*
 * Reads one column value of a row by name, returned untyped as object.
 */
namespace Dalneza.Mits2.Communication.Clients
{
    public interface IDataRow
    {
        object GetValue(string columnName);
    }
}
