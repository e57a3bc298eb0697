/*
 * Tree node for one client: partner clients become Owner nodes and all others become Client nodes,
 * with the display name as the text and an icon chosen by client type.
 */
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public class DynamicStoreClientBranchElement : DynamicStoreBranchElement
    {
        public DynamicStoreClientBranchElement(Client client)
            : base(client.DisplayName, client.IsPartner ? ElementType.Owner : ElementType.Client)
        {
            Client = client;
            ImageIndex = UIHelper.GetClientTypeIconIndex(client.ClientType);
        }

        public Client Client { get; }
    }
}
