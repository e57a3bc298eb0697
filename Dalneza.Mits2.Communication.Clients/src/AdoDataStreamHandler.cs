using static Dalneza.Mits2.Communication.Logger;
using System;
using System.Collections.Generic;
using System.Data;

namespace Dalneza.Mits2.Communication.Clients
{
    internal class AdoDataMessageHeader
    {
        public bool FirstChunk { get; set; }

        public bool MoreData { get; set; }

        public AdoDataMessageHeader()
        { }

        /// <summary>
        /// Reads the two flag bytes in wire order: first-chunk flag, then more-data flag. Swapping
        /// them would misread every chunked message.
        /// </summary>
        public AdoDataMessageHeader(MsgStream stream)
        {
            FirstChunk = stream.ReadBoolean();
            MoreData = stream.ReadBoolean();
        }
    }

    /// <summary>
    /// Tables and collections are cached by name, so two transfers with the same name at once
    /// overwrite each other.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Pending={PendingCount}")]
    internal class AdoDataStreamHandler
    {
        #region Members

        Dictionary<string, DataTable> _pendingDataTables;

        Dictionary<string, Object> _pendingDataCollections;

        #endregion

        #region Methods

        /// <summary>
        /// Drops every partly received table and collection. A later non-first chunk for them then
        /// makes the read methods return false.
        /// </summary>
        public void Clear()
        {
            if (_pendingDataTables != null)
                _pendingDataTables.Clear();

            if (_pendingDataCollections != null)
                _pendingDataCollections.Clear();
        }

        #endregion

        #region Properties

        public int PendingCount
        {
            get
            {
                // Counts unfinished transfers across both caches. The caches are created lazily,
                // so null counts as zero.
                int pendingCount = (_pendingDataCollections != null ? _pendingDataCollections.Count : 0) +
                    (_pendingDataTables != null ? _pendingDataTables.Count : 0);

                return pendingCount;
            }
        }

        #endregion

        /// <summary>
        /// Returns <c>true</c> if the stream data was successfully deserialized into the output
        /// table (stream contained enough data).
        /// </summary>
        /// <param name="stream">Data stream</param>
        /// <param name="dataInOneChunk">True if data table stored in simple one
        /// chunk format only (output tables contain all data),
        /// false if chunked format is supported (see remarks).</param>
        /// <param name="table">Output table. Null while further chunks are expected.</param>
        /// <remarks>If dataInOneChunk is <c>false</c> method support data chunks.
        /// Method collect received data into a cache based on table name.
        /// <para>
        /// When the last chunk is received, the collected DataTable is returned
        /// in the output table and removed from the cache.
        /// </para></remarks>
        public bool ReadDataTableFromMultipartAdoFormat(MsgStream stream, bool dataInOneChunk,
            AdoDataMessageHeader header,
            string tableName, out DataTable table)
        {
            table = null;

            // recive with one packet
            if (dataInOneChunk)
            {
                if (!stream.CanReadBytes(sizeof(int)))
                    return false;

                table = AdoHelper.ReadDataTableFromAdoFormat(stream, tableName);
                if (table == null)
                    return false;
            }
            else
            {
                // A header already read by the caller takes no bytes here. Otherwise two flag
                // bytes must precede the data, so 2 + 4 = 6 bytes are needed before anything is
                // read.
                int headerSize = (header == null ? (2 * sizeof(byte)) : 0);
                if (!stream.CanReadBytes(headerSize + sizeof(int)))
                    return false;

                if (header == null)
                    header = new AdoDataMessageHeader(stream);

                // A first chunk starts a new table and discards any unfinished one of the same
                // name, so a restarted transfer never appends to stale rows.
                if (header.FirstChunk)
                {
                    table = null;
                    if (_pendingDataTables != null)
                        _pendingDataTables.Remove(tableName);
                }
                else
                {
                    // retrieve cached data table piece
                    if (_pendingDataTables == null ||
                        !_pendingDataTables.TryGetValue(tableName, out table))
                    {
                        // A continuation chunk with no cached table is rejected, because the first
                        // part was never seen or was already cleared.
                        return false;
                    }
                }

                // Rows are appended to the cached table. The first-chunk flag tells the helper
                // whether to build the schema.
                table = AdoHelper.ReadDataTableFromAdoFormat(table, stream, tableName, header.FirstChunk);
                if (table == null) return false;

                // While more parts follow, the table stays cached and the caller gets null, with
                // true meaning only that this part was read.
                if (header.MoreData)
                {
                    if (_pendingDataTables == null)
                        _pendingDataTables = new Dictionary<string, DataTable>();
                    _pendingDataTables[tableName] = table;
                    table = null;
                }
                else
                {
                    // cleanup cached table
                    if (_pendingDataTables != null)
                        _pendingDataTables.Remove(tableName);
                }
            }

            return true;
        }

        /// <summary>
        /// Returns <c>true</c> if the stream data was successfully deserialized into the output
        /// collection (stream contained enough data).
        /// </summary>
        /// <param name="stream">Data stream</param>
        /// <param name="dataInOneChunkFormat">True if data cache are stored in simple one
        /// chunk format only, false if chunked format is supported (see remarks).</param>
        /// <param name="output">Output collection.</param>
        /// <remarks>If dataInOneChunkFormat is <c>false</c> method support data chunks.
        /// Method collect received data into a cache based on collection
        /// name, that says, what collection was send from device.
        /// <para>
        /// The message header is read from the stream.
        /// </para></remarks>
        public bool ReadDataFromMultipartAdoFormat<T>(MsgStream stream, bool dataInOneChunkFormat,
            string collectionName, ICollection<T> output, ObjectCreator<T> creator, out bool moreData)
        {
            // Passing a null header makes the overload read the two flag bytes from the stream
            // itself.
            return ReadDataFromMultipartAdoFormat(stream, dataInOneChunkFormat, null,
                collectionName, output, creator, out moreData);
        }

        /// <summary>
        /// Returns <c>true</c> if the stream data was successfully deserialized into the output
        /// collection (stream contained enough data).
        /// </summary>
        /// <param name="stream">Data stream</param>
        /// <param name="dataInOneChunkFormat">True if data cache are stored in simple one
        /// chunk format only, false if chunked format is supported (see remarks).</param>
        /// <param name="output">Output collection.</param>
        /// <remarks>If dataInOneChunkFormat is <c>false</c> method support data chunks.
        /// Method collect received data into a cache based on collection
        /// name, that says, what collection was send from device.
        /// <para>
        /// While more data are expected, the output collection is kept in the pending
        /// collection cache. When the last chunk is received, the collection is
        /// removed from the cache.
        /// </para></remarks>
        public bool ReadDataFromMultipartAdoFormat<T>(MsgStream stream, bool dataInOneChunkFormat,
            AdoDataMessageHeader header,
            string collectionName, ICollection<T> output, ObjectCreator<T> creator, out bool moreData)
        {
            if (output == null)
                throw new ArgumentNullException("output");
            if (String.IsNullOrEmpty(collectionName))
                throw new ArgumentException("Cannot be null or empty.", "collectionName");

            // Single-chunk data always ends the transfer, so moreData stays false there.
            moreData = false;

            if (dataInOneChunkFormat) // recive with one packet
            {
                if (!stream.CanReadBytes(sizeof(int)))
                    return false;

                if (!AdoReader.ReadStreamFromAdoFormat<T>(stream, output, creator))
                    return false;
            }
            else
            {
                int headerSize = (header == null ? (2 * sizeof(byte)) : 0);
                if (!stream.CanReadBytes(headerSize + sizeof(int)))
                    return false;

                object cachedCollection = null;

                if (header == null)
                    header = new AdoDataMessageHeader(stream);

                moreData = header.MoreData;

                // The output is emptied only on the first chunk. Later chunks keep adding to the
                // same caller's collection.
                if (header.FirstChunk)
                {
                    // Received first piece of data => clear output
                    output.Clear();
                    if (_pendingDataCollections != null)
                        _pendingDataCollections.Remove(collectionName);
                }
                else
                {
                    if (_pendingDataCollections == null ||
                        !_pendingDataCollections.TryGetValue(collectionName, out cachedCollection))
                    {
                        // A continuation without a cached collection returns false and leaves the
                        // output unchanged.
                        return false;
                    }
                }

                ICollection<T> cachedCollectionT = cachedCollection as ICollection<T>;
                // When the caller passes a different collection than the cached one, earlier items
                // are copied in first so the output holds the whole transfer. Passing the same
                // instance skips the copy to avoid duplicates.
                if (cachedCollectionT != null && !ReferenceEquals(cachedCollectionT, output))
                {
                    // Copy items into output
                    foreach (T item in cachedCollectionT)
                    {
                        output.Add(item);
                    }
                }

                if (!AdoReader.ReadStreamFromAdoFormat(stream, output, creator))
                    return false;

                if (moreData)
                {
                    if (_pendingDataCollections == null)
                        _pendingDataCollections = new Dictionary<string, object>();

                    // The output instance itself is cached, so items added to it later by the
                    // caller show up in the next chunk.
                    _pendingDataCollections[collectionName] = output;
                }
                else
                {
                    // cleanup cached collection
                    if (_pendingDataCollections != null)
                        _pendingDataCollections.Remove(collectionName);
                }
            }

            return true;
        }

        /// <summary>
        /// Returns <c>true</c> if the stream data was successfully deserialized into the output
        /// collection (stream contained enough data).
        /// </summary>
        /// <param name="stream">Data stream</param>
        /// <param name="output">Output collection.</param>
        /// <remarks>Method collect received data into a cache based on collection
        /// name, that says, what collection was send from device.
        /// <para>
        /// The more-data flag follows the data in the stream. At the end of data transfer process
        /// the collected data are in the output collection and the collection is removed from cache.
        /// </para></remarks>
        public bool ReadDataFromMultipartAdoFormatRestartUnsafe<T>(MsgStream stream, 
            string collectionName, ICollection<T> output, ObjectCreator<T> creator, out bool moreData)
        {
            if (output == null)
                throw new ArgumentNullException("output");
            if (String.IsNullOrEmpty(collectionName))
                throw new ArgumentException("Cannot be null or empty.", "collectionName");

            // The trailing more-data flag is optional. If that byte is missing, the transfer is
            // treated as finished.
            moreData = false;

            object cachedCollection = null;
            // No first-chunk flag exists here, so any cached collection is always continued. A
            // broken transfer carries its old items into the next one of that name until a final
            // chunk clears it.
            if (_pendingDataCollections != null)
                _pendingDataCollections.TryGetValue(collectionName, out cachedCollection);

            ICollection<T> cachedCollectionT = cachedCollection as ICollection<T>;
            if (cachedCollectionT != null && !ReferenceEquals(cachedCollectionT, output))
            {
                // Copy items into output
                foreach (T item in cachedCollectionT)
                {
                    output.Add(item);
                }
            }
            if (!stream.CanReadBytes(sizeof(int)))
                return false;

            if (!AdoReader.ReadStreamFromAdoFormat(stream, output, creator))
                return false;

            // The flag is read after the rows, unlike the header format where it comes before
            // them.
            if (stream.CanReadBytes(sizeof(bool)))
                moreData = stream.ReadBoolean();

            if (moreData)
            {
                if (_pendingDataCollections == null)
                    _pendingDataCollections = new Dictionary<string, object>();

                _pendingDataCollections[collectionName] = output;
            }
            else
            {
                // cleanup cached collection
                if (_pendingDataCollections != null)
                    _pendingDataCollections.Remove(collectionName);
            }

            return true;
        }

    }
}
