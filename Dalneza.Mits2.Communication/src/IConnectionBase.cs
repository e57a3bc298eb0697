/*
 * Declares what a connection offers the objects attached to it: sending a typed byte buffer
 * addressed by a sub-object handle, looking up an internal service by type, exposing the
 * ISynchronizeInvoke used to marshal calls onto a thread, and taking notices such as a
 * sub-object's disposal, an exception thrown by a client event handler, or that more data is
 * expected. Send reports its outcome as a bool, and CheckThread accepts any object.
 * GetInternalService accepts only reference types because of its class constraint.
 */
using System;
using System.ComponentModel;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Represents connection
    /// </summary>
    public interface IConnectionBase
    {
        /// <summary>
        /// Gets the internal service.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        T GetInternalService<T>() where T : class;

        /// <summary>
        /// Gets the synchronizing object.
        /// </summary>
        /// <value>The synchronizing object.</value>
        ISynchronizeInvoke SynchronizingObject { get; }

        /// <summary>
        /// Sends the specified sub obj handle.
        /// </summary>
        /// <param name="subObjHandle">The sub obj handle.</param>
        /// <param name="type">The type.</param>
        /// <param name="buffer">The buffer.</param>
        /// <returns></returns>
        bool Send(int subObjHandle, MessageTypes type, byte[] buffer);

        /// <summary>
        /// Subs the object disposed.
        /// </summary>
        /// <param name="subObject">The sub object. Object should inherit from ConnectionSubObject base class</param>
        void SubObjectDisposed(IConnectionSubObject subObject, ISynchronizeInvoke synchronizingObject);


        void MoreDataExpected();

        /// <summary>
        /// On the client event exception.
        /// </summary>
        /// <param name="e"></param>
        void OnClientEventException(Exception e);

        /// <summary>
        /// Checkes the thread.
        /// </summary>
        /// <param name="o">The o.</param>
        void CheckThread(object o);
    }
}
