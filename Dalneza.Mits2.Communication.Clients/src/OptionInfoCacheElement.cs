/*
 * Cache entry for a single option. CopyData keeps the received reference as Data without copying
 * it, so later changes to that object show through.
 */
namespace Dalneza.Mits2.Communication.Clients
{
    internal class OptionInfoCacheElement : OptionCacheElement<IOptionInfo>
    {
        public IOptionInfo  Data { get; private set; }

        public OptionInfoCacheElement(int optionRootId, IOptionCacheConnectionHandler connectionHandler)
            : base(optionRootId, connectionHandler)
        {
        }
        
        protected override void CopyData(IOptionInfo data)
        {
            Data = data;
        }
    }
}
