/*
 * Wraps a WinForms list item so a multi-selection list can identify it by a string Id, by
 * InstrumentPersistData, or by both, apart from its displayed Text. Constructors check that a key
 * is present and set Enabled once, dimming the fore color of disabled items. Neither key nor
 * Enabled can change afterwards. Equality and hashing rest on the key alone: Id decides when
 * either side has one, otherwise InstrumentPersistData is compared, and the hash is cached on
 * first use.
 */
using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces.Items;
using Dalneza.Mits2.Communication.Clients;
using System;
using System.Globalization;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.MultiSelection
{
	public class MultiSelectionListViewItem : ListViewItem, IMultiSelectionStringItem, IMultiSelectionItem, IMultiSelectionInstrumentItem
	{
		/// <summary>
		/// Lazily computed hash where 0 means not yet computed, so an item with no key, or whose
		/// key hashes to 0, recomputes on every call.
		/// </summary>
		private int _hashCode;

		/// <summary>
		/// Set only by the constructors; it changes color but not equality.
		/// </summary>
		public bool Enabled { get; private set; }
		public string Id { get; private set; }
		public InstrumentPersistData InstrumentPersistData { get; private set; }

		#region c-tors

		/// <summary>
		/// Constructs a MultiSelectionListViewItem
		/// </summary> 
		public MultiSelectionListViewItem()
		{
			// Leaves both keys null, so any two such items compare equal, because Equals ends up
			// comparing two null InstrumentPersistData values.
			Id = null;
			Enabled = true;
			InstrumentPersistData = null;
		}
		/// <summary>
		/// Constructs a MultiSelectionListViewItem
		/// </summary>
		public MultiSelectionListViewItem(string id, string text) : base(text)
		{
			if(string.IsNullOrEmpty(id))
			{
				throw new ArgumentException("Id should have a value", nameof(id));
			}

			Id = id;
			Enabled = true;
			InstrumentPersistData = null;
		}
		/// <summary>
		/// Constructs a MultiSelectionListViewItem
		/// </summary>
		public MultiSelectionListViewItem(string id, string text, bool enabled) : base(text)
		{
			if(string.IsNullOrEmpty(id))
			{
				throw new ArgumentException("Id should have a value", nameof(id));
			}

			Id = id;
			Enabled = enabled;
			InstrumentPersistData = null;

			if(!Enabled)
			{
				// Dimmed once here; Enabled has no setter outside the constructors, so the color
				// never needs restoring.
				ForeColor = ColorHelper.GetDimmedColor(ForeColor);
			}
		}
		/// <summary>
		/// Constructs a MultiSelectionListViewItem
		/// </summary>
		public MultiSelectionListViewItem(InstrumentPersistData instrumentPersistData, string text) : base(text)
		{
			if(instrumentPersistData == null)
			{
				throw new ArgumentException("instrumentPersistData should have a value", nameof(instrumentPersistData));
			}

			Id = null;
			Enabled = true;
			InstrumentPersistData = instrumentPersistData;
		}
		/// <summary>
		/// Constructs a MultiSelectionListViewItem
		/// </summary>
		public MultiSelectionListViewItem(InstrumentPersistData instrumentPersistData, string text, bool enabled) : base(text)
		{
			if(instrumentPersistData == null)
			{
				throw new ArgumentException("instrumentPersistData should have a value", nameof(instrumentPersistData));
			}

			Id = null;
			Enabled = enabled;
			InstrumentPersistData = instrumentPersistData;

			if(!Enabled)
			{
				ForeColor = ColorHelper.GetDimmedColor(ForeColor);
			}
		}
		/// <summary>
		/// Constructs a MultiSelectionListViewItem, containing both an Id and InstrumentPersistData
		/// </summary>
		public MultiSelectionListViewItem(string id, InstrumentPersistData instrumentPersistData, string text, bool enabled) : base(text)
		{
			// Only one key is required; when both are given, Id drives equality and hashing and
			// InstrumentPersistData is just carried along.
			if(string.IsNullOrEmpty(id) && instrumentPersistData == null)
			{
				throw new ArgumentException("Id or instrumentPersistData should have a value");
			}

			Id = id;
			Enabled = enabled;
			InstrumentPersistData = instrumentPersistData;

			if(!Enabled)
			{
				ForeColor = ColorHelper.GetDimmedColor(ForeColor);
			}
		}
		#endregion
		#region IMultiSelectionStringItem Members

		/// <summary>
		/// Explicit implementation exposing the ListViewItem Text read-only through the interface.
		/// </summary>
		string IMultiSelectionStringItem.Text
		{
			get { return Text; }
		}
		#endregion
		#region Miscellaneous

		/// <summary>
		/// Returns a string that represents the current object
		/// </summary>
		public override string ToString()
		{
			// Value is the Id if present, else the fixed word instrument, else empty; for example,
			// Id A7 gives Value:A7.
			string value;

			if(!string.IsNullOrEmpty(Id))
			{
				value = Id;
			}
			else if(InstrumentPersistData != null)
			{
				value = "instrument";
			}
			else
			{
				value = string.Empty;
			}

			return string.Format(CultureInfo.InvariantCulture, "Text:{0}, Value:{1}", base.ToString(), value);
		}
		/// <summary>
		/// Returns whether the specified object 
		/// is equal to the current object
		/// </summary>
		public override bool Equals(object obj)
		{
			if(obj == null)
			{
				return false;
			}

			// Requires an exact type match, so a subclass instance never equals a base instance
			// even when the keys match.
			if(GetType() != obj.GetType())
			{
				return false;
			}

			MultiSelectionListViewItem multiSelectionListViewItem = (MultiSelectionListViewItem)obj;

			// The cached hash, which comes from Id or else from InstrumentPersistData, is checked
			// first; the same key is then compared directly.
			if(GetHashCode() != multiSelectionListViewItem.GetHashCode())
			{
				return false;
			}

			// If either side has an Id, only the Ids are compared, ordinally and case-sensitively;
			// an Id item and an instrument-only item therefore differ.
			if(!string.IsNullOrEmpty(Id) || !string.IsNullOrEmpty(multiSelectionListViewItem.Id))
			{
				return string.Equals(Id, multiSelectionListViewItem.Id, StringComparison.Ordinal);
			}

			return Equals(InstrumentPersistData, multiSelectionListViewItem.InstrumentPersistData);
		}

		public override int GetHashCode()
		{
			if(_hashCode == 0)
			{
				if(!string.IsNullOrEmpty(Id))
				{
					_hashCode = Id.GetHashCode();
				}
				else if(InstrumentPersistData != null)
				{
					_hashCode = InstrumentPersistData.GetHashCode();
				}
			}

			return _hashCode;
		}

		public static bool operator ==(MultiSelectionListViewItem item1, MultiSelectionListViewItem item2)
		{
			// Goes through the static object.Equals, which handles null operands before calling
			// the override, so == does not recurse into itself.
			return Equals(item1, item2);
		}

		public static bool operator !=(MultiSelectionListViewItem item1, MultiSelectionListViewItem item2)
		{
			return !Equals(item1, item2);
		}
		#endregion
	}
}
