/*
 * Plain data holder for one option. Uic, OptionRootId and UnderlyingUic start at -1 instead of 0.
 * The other properties keep the type defaults until set, for example a null Symbol, a zero Strike
 * and false for Tradable.
 */
using Dalneza.Mits2.Communication.Enums;

namespace Dalneza.Mits2.Communication.Clients
{
	public class OptionInfo : IOptionInfo
	{
		public  int             Uic                 { get; set; }
		public  int             OptionRootId        { get; set; }
		public  OptionExpiryDate Expiry             { get; set; }
		public  double          Strike              { get; set; }
		public  PutCallType     PutCallType         { get; set; }
		public  int             UnderlyingUic       { get; set; }
		public  string          Symbol              { get; set; }
		public  bool            Tradable            { get; set; }
		
		public OptionInfo()
		{
			Uic              = -1;
			OptionRootId     = -1;
			UnderlyingUic    = -1;
		}
	}
}
