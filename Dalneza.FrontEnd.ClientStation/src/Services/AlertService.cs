/*
 * Routes alerts between per-type providers and subscribers. Each AlertType maps to one provider
 * and to a list of subscriber handlers. The first subscriber for a type hooks
 * provider_AlertsChanged into that type's provider. When that provider raises an event, the
 * service finds the provider's type and calls every subscriber of it. Providers must be registered
 * before handlers are added, because AddAlertHandler skips any type that has no provider.
 */
using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Services
{
	[ClientStationServiceAttribute]
	public class AlertService : IClientStationService, IInstrumentAlertProvider
	{
		Dictionary<AlertType, IInstrumentAlertProvider> _alertProviders;
		Dictionary<AlertType, List<EventHandler<AlertEventArgs>>> _alertSubscribers;

		public AlertService()
		{
			_alertProviders = new Dictionary<AlertType, IInstrumentAlertProvider>();
			_alertSubscribers = new Dictionary<AlertType, List<EventHandler<AlertEventArgs>>>();
		}

		public void RegisterAlertProvider(AlertType type, IInstrumentAlertProvider provider)
		{
			// Dictionary.Add throws ArgumentException if a provider is already registered for this
			// type.
			_alertProviders.Add(type, provider);
		}

		void provider_AlertsChanged(object sender, AlertEventArgs e)
		{
			foreach(var ap in _alertProviders)
			{
				if (ap.Value == sender)
				{
					List<EventHandler<AlertEventArgs>> handlers;
					if (!_alertSubscribers.TryGetValue(ap.Key, out handlers))
						break;

					// ToArray copies the handlers first, so a handler may subscribe or unsubscribe
					// during dispatch without breaking the loop.
					foreach(var h in handlers.ToArray())
					{
						h(sender, e);
					}

					return;
				}
			}
		}

		public void AddAlertHandler(List<AlertType> types, EventHandler<AlertEventArgs> handler)
		{
			foreach(var t in types)
			{
				if (_alertProviders.ContainsKey(t))
				{
					List<EventHandler<AlertEventArgs>> list;
					if (!_alertSubscribers.TryGetValue(t, out list))
					{
						list = new List<EventHandler<AlertEventArgs>>();
						_alertSubscribers[t] = list;
					}
					// Hooks the provider only when the list is empty, whether it was just created
					// or emptied by RemoveAlertHandler. Example: adding A hooks the provider,
					// adding B does not, and removing both unhooks it. Adding the same handler
					// twice adds two entries, and that handler is then called twice per event.
					if (list.Count == 0)
						_alertProviders[t].AddAlertHandler(new List<AlertType> { t }, provider_AlertsChanged);
					list.Add(handler);
				}
			}
		}

		public void RemoveAlertHandler(List<AlertType> types, EventHandler<AlertEventArgs> handler)
		{
			foreach(var kvp in _alertSubscribers)
			{
				if (types.Contains(kvp.Key))
				{
					kvp.Value.Remove(handler);
					// When the last handler goes, the service unhooks from the provider, passing
					// only that type on.
					if (kvp.Value.Count == 0)
						_alertProviders[kvp.Key].RemoveAlertHandler(new List<AlertType> { kvp.Key }, provider_AlertsChanged);
				}
			}
		}

		public IInstrumentStateProvider GetStateProvider(AlertType type)
		{
			IInstrumentAlertProvider provider;
			// Returns null for a type with no registered provider.
			if (!_alertProviders.TryGetValue(type, out provider))
				return null;

			return provider.GetStateProvider(type);
		}

		public void MarkRead(AlertDetail detail, bool read)
		{
			IInstrumentAlertProvider provider;
			if (!_alertProviders.TryGetValue(detail.AlertType, out provider))
				return;

			provider.MarkRead(detail, read);
		}

		public void MarkRead(AlertType type, Instrument inst, bool read)
		{
			IInstrumentAlertProvider provider;
			if (!_alertProviders.TryGetValue(type, out provider))
				return;
			provider.MarkRead(type, inst, read);
		}

		/// <summary>
		/// Runs lazily, only when enumerated. A null type takes alerts from every provider and is
		/// passed on as null. A given type yields only that provider's alerts.
		/// </summary>
		public IEnumerable<AlertDetail> GetAlerts(AlertType? type, Instrument inst, bool? open, bool? read)
		{
			foreach(var kvp in _alertProviders)
			{
				if (type != null && type != kvp.Key)
					continue;

				foreach(var alert in kvp.Value.GetAlerts(type, inst, open, read))
					yield return alert;
			}
		}

		/// <summary>
		/// Unhooks and disposes every registered provider, even one that was never hooked. The
		/// subscriber lists are left in place.
		/// </summary>
		public void Dispose()
		{
			foreach(var kvp in _alertProviders)
			{
				kvp.Value.RemoveAlertHandler(new List<AlertType> {kvp.Key}, provider_AlertsChanged);
				kvp.Value.Dispose();
			}
		}

		public void RegisterServices(IClientStationServices services)
		{
		}

		public void Initialize(IShell shell)
		{
		}
	}
}
