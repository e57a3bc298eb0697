using System;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	/// <summary>
	/// Creates the parts of an item selector by interface: each Get returns a new instance of the
	/// class registered for that interface.
	/// </summary>
	public class ItemSelectorServiceLocator : IServiceLocator
	{
		private readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();

		public void Register<TService, TImplementation>() where TImplementation : TService, new()
		{
			_factories[typeof(TService)] = () => new TImplementation();
		}

		public T Get<T>()
		{
			Func<object> factory;
			if( !_factories.TryGetValue( typeof(T), out factory ) )
			{
				throw new InvalidOperationException( "No service registered of type " + typeof(T).Name );
			}
			return (T)factory();
		}
	}
}
