/*
 * Cache entry for one option root, driven by a small status machine under a single lock.
 * ProcessCacheRequest runs the callback at once when data is available, queues it while a request
 * is pending, and otherwise queues it and sends a request with the current hash. If the send
 * fails, the queue and the status are rolled back. ReceiveData stores new data through the
 * subclass's CopyData and records the hash. KeepExistingData leaves the data as it is. Both
 * release every queued callback, and all callbacks run while the lock is held.
 */
using System;
using System.Collections.Generic;

namespace Dalneza.Mits2.Communication.Clients
{
    internal abstract class OptionCacheElement<T>
    {
        private readonly object                          _lockObject = new object();
        private          List<Action<OptionCacheElement<T>>> _callbacks = new List<Action<OptionCacheElement<T>>>();
        private readonly int                             _optionRootId;
        private readonly IOptionCacheConnectionHandler   _connectionHandler;

        private CacheDataStatus                          _dataStatus;
        
        public byte[]       DataHash     { get; private set; }
        public int          LastError    { get; set; }
        
        protected OptionCacheElement()
        {
            DataHash = new byte[0];
        }
        
        /// <summary>
        /// This constructor leaves DataHash null until the first reply, and the request path then
        /// sends a zeroed hash in its place.
        /// </summary>
        protected OptionCacheElement(int optionRootId, IOptionCacheConnectionHandler connectionHandler)
        {
            _optionRootId               = optionRootId;
            _connectionHandler          = connectionHandler;
        }

        public bool  ProcessCacheRequest(Action<OptionCacheElement<T>> callback)
        {
            lock (_lockObject)
            {
                switch(_dataStatus)
                {
                    case CacheDataStatus.DataAvailable:
                        // The callback runs inside the lock, so it blocks other callers of this
                        // element until it returns.
                        callback.Invoke(this);
                        return true;
                        
                    case CacheDataStatus.WaitingForData:
                        _callbacks.Add(callback);
                        return true;
                            
                    case CacheDataStatus.NoData:
                    case CacheDataStatus.RequiresRefresh:
                        // The previous status is saved so a failed send restores NoData or
                        // RequiresRefresh, and the next call can retry.
                        var previousStatus = _dataStatus;
                        _callbacks.Add(callback);
                        _dataStatus = CacheDataStatus.WaitingForData;
                        if (RequestData())
                            return true;
                        _callbacks.Remove(callback);
                        _dataStatus = previousStatus;
                        return false;
                }
                // Reached only for a status value not handled above.
                return false;
            }    
        }
        
        public void  ReceiveData(T data, byte[] dataHash)
        {
            lock (_lockObject)
            {
                // A reply that arrives while data is available or a refresh is required is dropped
                // without being stored.
                if (_dataStatus != CacheDataStatus.WaitingForData && _dataStatus != CacheDataStatus.NoData)
                    return;
                
                CopyData(data);
                DataHash   = dataHash;
                
                InvokeQueuedCallbacks();
            }
        }
        
        /// <summary>
        /// Does not check the status: it marks the data as available and runs any queued callbacks.
        /// </summary>
        public void KeepExistingData()
        {
            lock (_lockObject)
            {
                InvokeQueuedCallbacks();
            }
        }

        /// <summary>
        /// Queued callers are kept while a request is in flight, and that request stays waiting so
        /// its reply can still be stored and release them.
        /// </summary>
        public void  Invalidate()
        {
            lock (_lockObject)
            {
                if (_dataStatus == CacheDataStatus.WaitingForData)
                    return;
                // Callers queued before the refresh are discarded without being called.
                _callbacks.Clear();
                _dataStatus  = CacheDataStatus.RequiresRefresh;
            }
        }
        
        private void InvokeQueuedCallbacks()
        {
            // The status is set before the loop. A callback that calls ProcessCacheRequest again
            // on this thread re-enters the lock and runs at once, instead of adding to the list
            // being enumerated, which would throw.
            _dataStatus        = CacheDataStatus.DataAvailable;
            
            foreach (var callback in _callbacks)
                callback.Invoke(this);
            
            _callbacks.Clear();
        }
        
        private bool RequestData()
        {
            return _connectionHandler.RequestByOptionRootId(_optionRootId, DataHash);
        }

        protected abstract void  CopyData(T data);
    }
}
