/*
 * Requests a price for an account, instrument and amount; the result arrives through a double
 * callback.
 */
using System;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.PriceManager
{
	public interface ILastTradedPriceProvider
	{
		void RequestPrice(string account, InstrumentData instrumentData, int amount, Action<double> callback);
	}

}
