using System;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
	/// <summary>
	/// A sector of the instrument cache, read from the sectors file. Built from null it is the
	/// "no sector" entry with id -1.
	/// </summary>
	public sealed class SectorData : IComparable<SectorData>
	{
		public SectorData(SectorBaseData baseData)
		{
			if (baseData == null)
			{
				Id = -1;
				ParentId = -1;
				ShortDescription = string.Empty;
				Description = string.Empty;
			}
			else
			{
				Id = baseData.SectorId;
				ParentId = baseData.ParentSectorId;
				ShortDescription = baseData.Name ?? string.Empty;
				Description = baseData.Description ?? string.Empty;
			}
		}

		public int Id { get; private set; }

		public int ParentId { get; private set; }

		/// <summary>The sector's name.</summary>
		public string ShortDescription { get; private set; }

		public string Description { get; private set; }

		/// <summary>By name, then by id.</summary>
		public int CompareTo(SectorData other)
		{
			if (other == null) return 1;
			int result = string.Compare(ShortDescription, other.ShortDescription, StringComparison.CurrentCultureIgnoreCase);
			return result != 0 ? result : Id.CompareTo(other.Id);
		}

		public override string ToString()
		{
			return ShortDescription;
		}
	}
}
