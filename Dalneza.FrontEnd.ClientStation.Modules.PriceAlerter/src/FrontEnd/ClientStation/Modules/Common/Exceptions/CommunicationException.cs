/*
 * Defines a serializable exception for communication failures. Its constructors either pass the
 * message through unchanged or build it with string.Format under the current culture, and they can
 * keep an inner exception as the cause.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Common.Exceptions
{
    using System;
    using System.Security.Permissions;

    [Serializable]
    public class CommunicationException : Exception
    {
        public CommunicationException()
        {
        }
        
        public CommunicationException(string message) : base(message)
        {
        }

        public CommunicationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// The message is a composite format string filled from args, so "Call {0} failed" with
        /// args "Ping" becomes "Call Ping failed". If a placeholder has no matching argument,
        /// string.Format throws before the base constructor runs.
        /// </summary>
        public CommunicationException(string message, params object[] args) : base(string.Format(System.Globalization.CultureInfo.CurrentCulture, message, args))
        {
        }

        public CommunicationException(string message, Exception innerException, params object[] args) : base(string.Format(System.Globalization.CultureInfo.CurrentCulture, message, args), innerException)
        {
        }

        /// <summary>
        /// Restores the exception from serialized data, as runtime deserialization of
        /// [Serializable] exceptions requires.
        /// </summary>
        protected CommunicationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        { 
        }

        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
