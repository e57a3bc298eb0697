/*
 * Extension method that gives an AlgorithmicOrderMetaParameter's validation source name as the
 * enum value's ToString text.
 */
namespace Dalneza.Mits2.Communication.Clients.Enums
{
    public static class MetaParameterExtentions
    {
        public static string ValidationSourceName(this AlgorithmicOrderMetaParameter mp)
        {
            return mp.ToString();
        }
    }
}
