using System;
using Dalneza.FrontEnd.ClientStation.Services;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Dalneza.FrontEnd.ClientStation.Modules.Common.Exceptions
{
    /// <summary>
    /// Serialization needs the protected (SerializationInfo, StreamingContext) constructor below. A
    /// subclass that adds fields must write them in GetObjectData and read them back in that
    /// constructor.
    /// </summary>
    [Serializable]
    public class CommunicationException : Exception
    {
        public CommunicationException()
            : base()
        {
        }

        public CommunicationException(string message)
            : base(message)
        {
        } 

        public CommunicationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// The message is formatted with the current culture, for example ("Call {0} failed",
        /// "Ping") gives "Call Ping failed". Placeholders that do not match args throw
        /// FormatException before the exception exists. An inner exception typed as Exception binds
        /// to the overload above, not to args.
        /// </summary>
        public CommunicationException(string message, params object[] args)
            : base(string.Format(System.Globalization.CultureInfo.CurrentCulture, message, args))
        {
        }

        public CommunicationException(string message, Exception innerException, params object[] args) :
            base(string.Format(System.Globalization.CultureInfo.CurrentCulture, message, args), innerException)
        {
        }

        /// <summary>
        /// When overridden in a derived class, sets the <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with information about the exception.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
        /// <exception cref="T:System.ArgumentNullException">The <paramref name="info"/> parameter is a null reference (Nothing in Visual Basic).</exception>
        /// <filterpriority>2</filterpriority>
        /// <PermissionSet>
        /// 	<IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="SerializationFormatter"/>
        /// </PermissionSet>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // This adds nothing beyond the base call; the override carries the
            // SerializationFormatter permission demand.
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Dalneza.FrontEnd.ClientStation.Modules.Common.Exceptions.CommunicationException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
        /// <exception cref="T:System.ArgumentNullException">The <paramref name="info"/> parameter is null.</exception>
        /// <exception cref="T:System.Runtime.Serialization.SerializationException">The class name is null or <see cref="P:System.Exception.HResult"/> is zero (0).</exception>
        protected CommunicationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// The message is always OfflineModeMessage; no constructor takes a message or an inner
    /// exception.
    /// </summary>
    [Serializable]
    public class OfflineModeException : CommunicationException
    {
        public OfflineModeException() :
            base(Strings.OfflineModeMessage) { }
    }
}
