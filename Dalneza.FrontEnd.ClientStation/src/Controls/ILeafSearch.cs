/*
 * Searches tree nodes with a comparer that also carries a pattern; foundNodes is passed by ref, so
 * an implementation may replace the array as well as fill it.
 */
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	public interface ILeafSearch<TComparer, TData> where TComparer : IComparer<TData>, IComparerWithPattern
	{
		bool Search( TComparer comparer, ref DynamicStoreTreeElement[] foundNodes );
	}
}
