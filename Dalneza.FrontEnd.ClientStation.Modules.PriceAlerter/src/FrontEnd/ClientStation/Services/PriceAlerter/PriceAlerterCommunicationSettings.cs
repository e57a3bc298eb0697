/*
 * Holds the management service address that InitializeConnection hands to the new service client;
 * the address can be replaced after construction.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.Services.PriceAlerter
{
	public class PriceAlerterCommunicationSettings
	{
		private Uri _managementServiceUrl;

		public PriceAlerterCommunicationSettings(Uri managementServiceUrl)
		{
			_managementServiceUrl = managementServiceUrl;
		}

		public Uri ManagementServiceUrl
		{
			get { return _managementServiceUrl; }
			set { _managementServiceUrl = value; }
		}
	}
}
