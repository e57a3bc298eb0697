/*
 * Three message severities; Information and Success share Info's value, Notice shares Warning's.
 */
namespace Dalneza.FrontEnd.ClientStation 
{ 
    public enum MessageType
    {
        Info,
        Warning,
        Error,

        // Names the callers use.
        Information = Info,
        Success = Info,
        Notice = Warning
    }
}
