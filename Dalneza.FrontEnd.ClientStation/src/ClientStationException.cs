/*
 * Exception for the client station that carries an ErrorRemedies value beside the message and
 * optional inner exception. Constructors without a remedy pass ErrorRemedies.None, and the
 * parameterless one passes an empty message. Serialization writes the remedy under the key
 * "ErrorRemedies", and the protected constructor reads it back.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Dalneza.FrontEnd.ClientStation
{
    [Serializable]
    public class ClientStationException : Exception
    {
        private ErrorRemedies remedies;

        public ClientStationException()
            : this(string.Empty)
        {
        }

        public ClientStationException(string message)
            : this(message, ErrorRemedies.None)
        {
        }

        public ClientStationException(string message, ErrorRemedies remedies)
            : base(message)
        {
            this.remedies = remedies;
        }

        public ClientStationException(string message, Exception innerException)
            : this(message, ErrorRemedies.None, innerException)
        {
        }

        public ClientStationException(string message, ErrorRemedies remedies, Exception innerException)
            : base(message, innerException)
        {
            this.remedies = remedies;
        }

        protected ClientStationException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
            // The key must match the one written in GetObjectData, or deserialization cannot find
            // the value.
            remedies = (ErrorRemedies)info.GetValue("ErrorRemedies", typeof(ErrorRemedies));
        }

        public ErrorRemedies Remedies
        {
            get { return remedies; }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base call stores the message and inner exception first; the remedy is added
            // after it.
            base.GetObjectData(info, context);
            info.AddValue("ErrorRemedies", remedies);
        }
    }
}
