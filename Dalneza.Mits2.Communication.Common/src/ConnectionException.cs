using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// The exception that is thrown by the communication module.
    /// </summary>
    [Serializable]
    public class ConnectionException : Exception
    {
        /// <summary>
        /// Generic failure HRESULT, used when no error code is given. Its top bit is set, so
        /// GetHRForWin32Error passes it through unchanged.
        /// </summary>
        const int E_FAIL = unchecked((int)0x80004005);
        readonly int _errorCode;
        readonly string _errorText;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionException"/> class.
        /// </summary>
        public ConnectionException()
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public ConnectionException(string message)
            : this(message, E_FAIL)
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionException"/> class with a specified error message
        /// and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The inner exception.</param>
        public ConnectionException(string message, Exception innerException)
            : this(message, E_FAIL, innerException)
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionException"/> class with a specified error message
        /// and error code.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="errorCode">The error code.</param>
        public ConnectionException(string message, int errorCode)
            : base(message)
        {
            _errorCode = errorCode;
            // HResult is derived from the error code, e.g. 10061 becomes 0x8007274D, while
            // ErrorCode keeps 10061.
            HResult = GetHRForWin32Error(errorCode);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionException"/> class with a specified error message,
        /// error code and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="errorCode">The error code.</param>
        /// <param name="innerException">The inner exception.</param>
        public ConnectionException(string message, int errorCode, Exception innerException)
            : base(message, innerException)
        {
            _errorCode = errorCode;
            HResult = GetHRForWin32Error(errorCode);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionException"/> class with a specified error message,
        /// error code and error description.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="errorCode">The error code.</param>
        /// <param name="errorText">The error description.</param>
        /// <remarks>
        /// The reason for having both message and errorText is that the message is a user (or GUI) friendly text,
        /// while the errorText can be a more detailed and/or technical description of the error.
        /// </remarks>
        public ConnectionException(string message, int errorCode, string errorText)
            : base(message)
        {
            _errorCode = errorCode;
            _errorText = errorText;
            HResult = GetHRForWin32Error(errorCode);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionException"/> class with a specified error code
        /// and error description.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        /// <param name="errorText">The error description.</param>
        [Obsolete("Don't use ErrorText, just use the normal exception message test.")]
        public ConnectionException(int errorCode, string errorText)
            : base(errorText)
        {
            // The text becomes Message and _errorText stays null, so ErrorText returns the same
            // text.
            _errorCode = errorCode;
            HResult = GetHRForWin32Error(errorCode);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionException"/> class with a specified error message,
        /// error code, error description and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="errorCode">The error code.</param>
        /// <param name="errorText">The error description.</param>
        /// <param name="innerException">The inner exception.</param>
        /// <remarks>
        /// The reason for having both message and errorText is that the message is a user (or GUI) friendly text,
        /// while the errorText can be a more detailed and/or technical description of the error.
        /// </remarks>
        public ConnectionException(string message, int errorCode, string errorText, Exception innerException)
            : base(message, innerException)
        {
            _errorCode = errorCode;
            _errorText = errorText;
            HResult = GetHRForWin32Error(errorCode);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        /// <exception cref="ArgumentNullException">The <paramref name="info"/> parameter is null. </exception>
        /// <exception cref="SerializationException">The class name is null or <see cref="P:System.Exception.HResult"/> is zero (0). </exception>
        protected ConnectionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Keys must match those written in GetObjectData; renaming one breaks reading
            // previously serialized exceptions.
            _errorCode = info.GetInt32("errorCode");
            _errorText = info.GetString("errorText");
        }

        /// <summary>
        /// Gets the error code.
        /// </summary>
        public int ErrorCode { get { return _errorCode; } }

        /// <summary>
        /// Gets the error description.
        /// </summary>
        public string ErrorText
        {
            // A null or empty detail text falls back to Message.
            get { return string.IsNullOrEmpty(_errorText) ? Message : _errorText; }
        }

        /// <summary>
        /// When overridden in a derived class, sets the <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with information about the exception.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
        /// <exception cref="T:System.ArgumentNullException">The <paramref name="info"/> parameter is a null reference (Nothing in Visual Basic). </exception>
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Both fields must be added here, or they are lost on a round trip through
            // serialization.
            info.AddValue("errorCode", _errorCode);
            info.AddValue("errorText", _errorText);
        }

        /// <summary>
        /// Gets the HRESULT for the specified Win32 error code.
        /// </summary>
        /// <param name="errorCode">A Win32 error code.</param>
        /// <returns>A HRESULT for the specified error code.</returns>
        static int GetHRForWin32Error(int errorCode)
        {
            // Values with the top bit set are already failure HRESULTs and are returned as they
            // are.
            int hr = errorCode;

            // 0x80000000 is a uint literal, so the test runs in long; a negative int keeps the bit
            // through sign extension.
            if ((hr & 0x80000000) == 0x80000000)
                return hr;

            // Keeps the low 16 bits and adds the failure bit and facility 7 (Win32): 5 gives
            // 0x80070005, 0x12345 gives 0x80072345, and 0 gives 0x80070000. The result is cast
            // back to 32 bits.
            return ((int)((errorCode & 0xFFFF) | 0x80070000));
        }
    }
}
