/*
 * Cache entry for a whole option root. It creates one OptionRootInfo and, on each reply, passes
 * the options to that same instance's BuildFromOptions, so Data returns one object across
 * refreshes.
 */
using System.Collections.Generic;

namespace Dalneza.Mits2.Communication.Clients
{
    internal class OptionRootCacheElement : OptionCacheElement<IEnumerable<IOptionInfo>>
    {
        private readonly OptionRootInfo _data = new OptionRootInfo();
        
        public OptionRootInfo  Data
        {
            get { return _data; }
        }
        
        public OptionRootCacheElement(int optionRootId, IOptionCacheConnectionHandler connectionHandler)
            : base(optionRootId, connectionHandler)
        {
        }

        protected override void CopyData(IEnumerable<IOptionInfo> data)
        {
            _data.BuildFromOptions(data);
        }
    }
}
