/*
 * Builds a Connection from either an ISynchronizeInvoke or a SynchronizationContext and hands it
 * out only as IConnectionControl.
 */
using System.ComponentModel;
using System.Threading;

namespace Dalneza.Mits2.Communication.Clients
{
    public static class ConnectionFactory
    {
		public static IConnectionControl GetConnection(ISynchronizeInvoke invoke)
		{
            return new Connection(invoke);
		}

        public static IConnectionControl GetConnection(SynchronizationContext syncContext)
        {
            return new Connection(syncContext);
        }
    }
}
