/*
 * Holds clients keyed by ClientId, which GetKey supplies to the indexed base, with a read-only
 * snapshot and a check whether any client has a given id as owner.
 */
using System.Collections.Generic;
using System.Linq;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
	/// <summary>
	/// Read only collection for Dalneza.Mits2.Communication.Clients.Client
	/// </summary>
	public sealed class ClientList : IndexedListBase<int, Client>
	{
		public ClientList()
		{
		}

		public ClientList(int capacity) : base(capacity)
		{
		}

		public ClientList(IEnumerable<Client> source) : base(source)
		{
		}

		public ClientList AsReadOnly()
		{
			if (IsReadOnly)
			{
				return this;
			}
			// Copies and seals the copy, leaving this instance writable.
			ClientList result = new ClientList(this);
			result.MakeReadOnly();
			return result;
		}

		public Client[] ToArray()
		{
			return InnerList.ToArray();
		}

		protected override int GetKey(Client client)
		{
			return client.ClientId;
		}

        // Indicates whether or not a client is an introducing broker
        public bool IsIBClient(int clientId)
        {
            // True if any client's OwnerId equals clientId; false when the list is empty.
            return InnerList.Exists(pi => pi.OwnerId == clientId);
        }
	}
}
