/*
 * A Windows Forms order panel for FX instruments. It narrows the base bid/ask panel to
 * InstrumentTypes.Fx and supplies a ForexOrderTradeLogic built from the service provider and its
 * positions-and-orders cache. Designer setup creates a container that owns the color provider, and
 * Dispose releases that container before the base class.
 */
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.Mits2.Communication;



namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public class ForexOrderPanel : OrderPanelWithBidAsk
	{
		#region Designer

		private System.ComponentModel.IContainer components;
		private ColorProvider colorProvider;

		#endregion

		#region Constructor / Destructor

        public ForexOrderPanel()
		{
			InitializeComponent();
		}

		#endregion

		#region Overridden methods

        protected override InstrumentTypes GetAcceptableInstrumentTypes()
		{
			return InstrumentTypes.Fx;
		}

		protected override OrderTradeLogic CreateOrderTradeLogic()
		{
			IServiceProviderExt provider = GetServiceProvider();
			IPositionsAndOrdersCache positionsCache = provider.GetService<IPositionsAndOrdersCache>();
		    return new ForexOrderTradeLogic(provider, positionsCache, this);
		}
		#endregion

		#region Privare methods

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The minimum size of 0 by 247 fixes only the height and leaves the width unconstrained.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ForexOrderPanel));
            this.colorProvider = new ColorProvider(this.components);
            this.SuspendLayout();
            // 
            // ForexOrderPanel
            // 
            resources.ApplyResources(this, "$this");
            this.MinimumSize = new System.Drawing.Size(0, 247);
            this.Name = "ForexOrderPanel";
            this.ResumeLayout(false);

		}

		#endregion
	}
}
