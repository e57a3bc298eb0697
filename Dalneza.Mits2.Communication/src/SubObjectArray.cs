using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Dalneza.Mits2.Communication
{
	/// <summary>
	/// Collection of objects that belongs to the connection. Notification is send broadcast style.
	/// </summary>
	public class SubObjectArray
	{
		#region Private stuff

		// Specifies the maximum number of subobject handles allocated on 
		// the stack before recycling old handles into the null object.
		private const int MaxOldHandles = 16;

		/// <summary>
		/// The array grows in steps of 50 slots and starts at 50.
		/// </summary>
		private const int Increment = 50;

		private IConnectionSubObject[] _subObjects;
		/// <summary>
		/// Removed slots hold the null object so late messages for a recently removed handle can be
		/// recognised; after 16 removals they are freed for reuse.
		/// </summary>
		private Int32 _oldHandles;  //Counter enables a reset to occur when this counter reaches  MaxOldHandles
		private readonly object _syncRoot = new object();

		private static readonly NullSubObject s_nullObject = new NullSubObject();

		private void RecycleOldHandles()
		{
			lock(_syncRoot)
			{
				for(int i = 0; i < _subObjects.Length; ++i)
				{
					if(_subObjects[i] == s_nullObject)
					{
						_subObjects[i] = null;
					}
				}

				_oldHandles = 0;
			}
		}

		private static class Arguments
		{
			[SuppressMessage("Microsoft.Security", "CA2105:ArrayFieldsShouldNotBeReadOnly")]
			public static readonly Object[] Empty = new Object[0];
		}
		#endregion

		#region Public Members

		/// <summary>
		/// Initializes a new instance of the <see cref="SubObjectArray"/> class.
		/// </summary>
		public SubObjectArray()
		{
			_subObjects = new IConnectionSubObject[Increment];
		}

		/// <summary>
		/// Adds the specified sub object.
		/// </summary>
		/// <param name="subObject">The sub object.</param>
		/// <returns></returns>
		public Int32 Add(IConnectionSubObject subObject)
		{
			lock(_syncRoot)
			{
				int index = -1;
				// Slot 0 is never handed out because handle 0 means "not registered".
				for (int i = 1; i < _subObjects.Length; ++i)
				{
					if (_subObjects[i] == null)
					{
						index = i;
						break;
					}
				}

				if (index == -1)
				{
					index = _subObjects.Length;
					// Index equals the old length, so the new object goes into the first slot of
					// the grown block.
					Array.Resize(ref _subObjects, _subObjects.Length + Increment);
					_subObjects[index] = subObject;
				}
				else
				{
					_subObjects[index] = subObject;
				}

				subObject.SubObjectHandle = index;
				if(Logger.Log.IsDebugEnabled)
				{
					Logger.Log.DebugFormat("[+] {0} was added as sub-object {1}",
										   subObject.GetType().Name, index);
				}

				return index;
			}
		}

		public void Remove(IConnectionSubObject subObject, ISynchronizeInvoke synchronizingObject)
		{
			if(subObject == null || subObject.SubObjectHandle == 0)
				return;

			//All treatmessage calls must be fished before we remove
			//them. Othewise we get NullSubObject exception
			// The wait comes before the array lock, so the handler may still call members that take it.
			// On the synchronizing object's own thread the call cannot run while this waits
			// (Mono's EndInvoke does not run it there): it then finds the handle cleared below.
			if(subObject.AsyncResult != null && !subObject.AsyncResult.IsCompleted && synchronizingObject.InvokeRequired)
			{
				synchronizingObject.EndInvoke(subObject.AsyncResult);
			}

			lock(_syncRoot)
			{
				int handle = subObject.SubObjectHandle;
				if(handle < _subObjects.Length)
				{
					if(_subObjects[handle] != null && _subObjects[handle] != s_nullObject)
					{
						Logger.Log.DebugFormat("[-] {0} (sub-object {1}) was removed.",
											   subObject.GetType().Name,
											   subObject.SubObjectHandle);

						// Recycling happens before the slot is marked, so the handle removed here
						// stays marked as recently used.
						if(_oldHandles >= MaxOldHandles)
						{
							RecycleOldHandles();
						}

						_subObjects[handle] = s_nullObject;
						_oldHandles++;
					}
				}

				// A handle of 0 makes a second Remove call a no-op.
				subObject.SubObjectHandle = 0;
			}
		}

		public Boolean WasHandleRecentlyUsed(int subObjectHandle)
		{

			lock(_syncRoot)
			{
				if(subObjectHandle < 0 || _subObjects.Length <= subObjectHandle)
				{
					return false;
				}

				// True only for a slot that was removed and has not been recycled yet.
				if(_subObjects[subObjectHandle] == s_nullObject)
				{
					return true;
				}
			}

			return false;
		}

		public void DisposeAll()
		{
			lock (_syncRoot)
			{
				//Call Dispose on all objects that are in the array

				for (int i = 0; i < _subObjects.Length; ++i)
				{
					if (_subObjects[i] != null)
					{
						_subObjects[i].Dispose();
					}
				}

				Array.Clear(_subObjects, 0, _subObjects.Length);
				// Shrinking back to the initial size drops any growth; all handles become free
				// again.
				Array.Resize(ref _subObjects, Increment);
			}
		}

		/// <summary>
		/// Notifies the sub objects about disconnect event.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public void SendDisconnected(ISynchronizeInvoke synchronizingObject)
		{
			lock (_syncRoot)
			{
				for (int i = 1; i < _subObjects.Length; ++i)
				{
					if (_subObjects[i] != null)
					{
						try
						{
							if (synchronizingObject != null)
							{
								// Notifications are posted without waiting, so the array lock is
								// not held while client code runs.
								synchronizingObject.BeginInvoke(new Action(_subObjects[i].TreatDisconnected),
																Arguments.Empty);
							}
							else
							{
								_subObjects[i].TreatDisconnected();
							}

						}
						catch (Exception ex)
						{
							Logger.Log.Error(ex);
						}
					}
				}
			}
		}

		/// <summary>
		/// Notifies the sub objects about login completed event.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "LogIn")]
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public void SendLogInCompleted(ISynchronizeInvoke synchronizingObject)
		{
			lock (_syncRoot)
			{
				for (int i = 1; i < _subObjects.Length; ++i)
				{
					if (_subObjects[i] != null)
					{
						try
						{
							if (synchronizingObject != null)
							{
								synchronizingObject.BeginInvoke(new Action(_subObjects[i].TreatLogInCompleted),
																Arguments.Empty);
							}
							else
							{
								_subObjects[i].TreatLogInCompleted();
							}

						}
						catch (Exception ex)
						{
							Logger.Log.Error(ex);
						}
					}
				}
			}
		}

		/// <summary>
		/// Forwards the message by object handle.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <returns></returns>
		public bool ForwardMessageByObjectHandle(MitsMessage message, ISynchronizeInvoke synchronizingObject)
		{
			IConnectionSubObject subObject;

			lock (_syncRoot)
			{
				// Handles from the wire are range-checked; a null or empty slot gives false.
				if (message.SubObjectHandle < 0 || _subObjects.Length <= message.SubObjectHandle)
				{
					return false;
				}
				subObject = _subObjects[message.SubObjectHandle];
			}

			if (subObject != null)
			{
				if (subObject.RequireThreadSyncForTreatMessage)
				{
					return CallOnSyncObjectThread(synchronizingObject, subObject, subObject.TreatMessage, message);
				}
				return subObject.TreatMessage(message);
			}
			return false;
		}

		/// <summary>
		/// Gets the name of the Connection Object.
		/// </summary>
		/// <param name="subObjHandle">The sub object handle.</param>
		/// <returns></returns>
		public String GetObjectName(int subObjHandle)
		{
			lock (_syncRoot)
			{
				if (subObjHandle > 0 && subObjHandle < _subObjects.Length &&
					_subObjects[subObjHandle] != null)
				{
					return _subObjects[subObjHandle].ToString();
				}
			}
			return subObjHandle.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Determines whether ThreadSync is required for sub object by handle.
		/// </summary>
		/// <param name="subObjHandle">The sub object handle.</param>
		/// <returns>
		/// 	<c>true</c> if ThreadSync is required for sub object by handle; otherwise, <c>false</c>.
		/// </returns>
		public bool RequiresThreadSyncForTreatMessage(int subObjHandle)
		{
			lock (_syncRoot)
			{
				if (subObjHandle > 0 && subObjHandle < _subObjects.Length &&
					_subObjects[subObjHandle] != null)
				{
					return _subObjects[subObjHandle].RequireThreadSyncForTreatMessage;
				}
			}
			return true;
		}
		#endregion

		#region Private Members
		private static bool CallOnSyncObjectThread(ISynchronizeInvoke synchronizingObject,
												   IConnectionSubObject subObject,
												   Func<MitsMessage, bool> action,
												   MitsMessage msg)
		{
			// can we treat message immediately
			if (synchronizingObject != null && synchronizingObject.InvokeRequired)
			{
				// The result is stored so Remove can wait on it; EndInvoke then blocks until the
				// handler has run on the sync thread.
				subObject.AsyncResult = synchronizingObject.BeginInvoke(new Func<MitsMessage, bool>(m => subObject.SubObjectHandle != 0 && action(m)), new object[] { msg });
				object result = synchronizingObject.EndInvoke(subObject.AsyncResult);

				return result is bool && (bool)result;
			}
			return action(msg);
		}

		/// <summary>
		/// Placeholder for removed handles: it ignores property sets, accepts no messages and does
		/// nothing on notifications.
		/// </summary>
		private sealed class NullSubObject : IConnectionSubObject
		{
			#region IConnectionSubObject Members

			public bool IgnoreDispose
			{
				get { return false; }
				set { }
			}

			public int SubObjectHandle
			{
				get { return 0; }
				set { }
			}

			public bool RequireThreadSyncForTreatMessage
			{
				get { return false; }
			}

			public IAsyncResult AsyncResult { get; set; }

			public bool TreatMessage(MitsMessage message)
			{
				return false;
			}
			#endregion

			#region Connection notifications

			/// <summary>
			/// Treats the log in completed.
			/// </summary>
			public void TreatLogInCompleted()
			{ }

			/// <summary>Treats the disconnected.
			/// </summary>
			public void TreatDisconnected()
			{ }
			#endregion

			#region IDisposable Members

			public void Dispose()
			{ }
			#endregion
		}
		#endregion
	}
}
