/*
 * Signature for fetching allocation key info by id, optionally returning inactive keys.
 */
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
  public delegate AllocationKeyInfo GetAllocationKeyDelegate(int allocationKeyId, bool returnInactive);
}
