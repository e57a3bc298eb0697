/*
 * Base for connection sub-objects that each handle certain message types. Each instance owns an
 * AdoDataStreamHandler. The protected ReadDataTableFromMultipartAdoFormat overloads call
 * CheckState and then forward to that handler, so any state those reads keep stays with this
 * instance until InvalidateCachedData clears it. Derived classes choose their messages through
 * IsMessageTypeSupported and send through Send, and TicksSince measures elapsed time from
 * Environment.TickCount stamps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
    [DebuggerDisplay("Handle: {SubObjectHandle}")]
    internal abstract class ConnectionSubObject : ConnectionSubObjectBase
    {
        #region Construction

        /// <summary>
        /// Created with the object and cleared only by InvalidateCachedData.
        /// </summary>
        private readonly AdoDataStreamHandler _streamHandler = new AdoDataStreamHandler();

        protected ConnectionSubObject(IConnectionInternal connection)
            : base(connection)
        { }

        #endregion Construction

        #region Operations

        /// <summary>
        /// An override that skips this base call leaves the handler's data in place.
        /// </summary>
        internal virtual void InvalidateCachedData()
        {
            CheckThread();

            _streamHandler.Clear();
        }

        protected void MoreDataExpected()
        {
           Connection.MoreDataExpected();
        }

        /// <summary>
        /// Converts the stream through its explicit byte[] conversion and uses the byte-array Send
        /// overload.
        /// </summary>
        protected bool Send(MessageTypes type, MsgStream stream)
        {
            return Send(type, (byte[])stream);
        }

        /// <summary>
        /// Hides the base property. The as-cast gives null if the base connection is not an
        /// IConnectionInternal.
        /// </summary>
        protected new IConnectionInternal Connection
        {
            get { return base.Connection as IConnectionInternal; }
        }

        /// <summary>
        /// Each read overload runs CheckState first and passes its arguments unchanged to the
        /// handler.
        /// </summary>
        protected bool ReadDataTableFromMultipartAdoFormat<T>(
            MsgStream stream,
            bool dataInOneChunk,
            string tableName,
            ICollection<T> output,
            ObjectCreator<T> creator,
            out bool moreData)
        {
            CheckState();

            return _streamHandler.ReadDataFromMultipartAdoFormat(
                stream,
                dataInOneChunk,
                tableName,
                output,
                creator,
                out moreData);
        }

        protected bool ReadDataTableFromMultipartAdoFormat(
            MsgStream stream,
            bool dataInOneChunk,
            AdoDataMessageHeader header,
            string tableName,
            out DataTable table)
        {
            CheckState();

            return _streamHandler.ReadDataTableFromMultipartAdoFormat(
                stream,
                dataInOneChunk,
                header,
                tableName,
                out table);
        }

        /// <summary>
        /// Unlike the two overloads above, this one takes no header or chunk flag and uses the
        /// handler's ReadDataFromMultipartAdoFormatRestartUnsafe.
        /// </summary>
        protected bool ReadDataTableFromMultipartAdoFormat<T>(
            MsgStream stream,
            string tableName,
            ICollection<T> output,
            ObjectCreator<T> creator,
            out bool moreData)
        {
            CheckState();

            return _streamHandler.ReadDataFromMultipartAdoFormatRestartUnsafe(
                stream,
                tableName,
                output,
                creator,
                out moreData);
        }

        /// <summary>
        /// Milliseconds since an earlier Environment.TickCount value. When TickCount has wrapped
        /// past Int32.MaxValue to Int32.MinValue, unchecked subtraction still gives the elapsed time.
        /// For example, then = MaxValue - 10 and now = MinValue + 4 gives 15.
        /// </summary>
        protected static int TicksSince(int then)
        {
            int now = Environment.TickCount;
            int elapsed = unchecked(now - then);
            // A negative difference means more than Int32.MaxValue ms have passed, as for the stamp 0
            // (never) once TickCount has turned negative.
            return elapsed >= 0 ? elapsed : Int32.MaxValue;
        }

        #endregion Operations

        #region ISubObject implementation

        public abstract bool IsMessageTypeSupported(MessageTypes type);

        #endregion ISubObject implementation

        #region Diagnostics

        /// <summary>
        /// Renders the handle followed by the concrete class name in brackets, for example
        /// "7:[CloudSettings]".
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}:[{1}]", SubObjectHandle, GetType().Name);
        }

        #endregion Diagnostics
    }
}
