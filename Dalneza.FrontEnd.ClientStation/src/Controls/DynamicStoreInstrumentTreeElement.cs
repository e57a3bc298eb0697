/*
 * Wraps an InstrumentData as a tree leaf whose text, color, identity and search ranking all come
 * from that instrument. Instrument is set only in constructors, so the cached hash stays tied to
 * one object. The text constructor gives an element with no instrument. Search files the leaf into
 * the first three slots of the shared result array and keeps, per slot, the instrument the
 * comparer ranks first.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls
{
	using System;
	using System.Drawing;
	using Dalneza.FrontEnd.ClientStation.Instruments;
	using Dalneza.Mits2.Communication.Clients;

	public class DynamicStoreInstrumentTreeElement : DynamicStoreTreeElement, ILeafSearch<InstrumentDataPatternComparer, InstrumentData>
	{
		private int _hashCode;

		public DynamicStoreInstrumentTreeElement(string text, ElementType type)
			: base(text, type)
		{
		}

		public DynamicStoreInstrumentTreeElement(InstrumentData instrument)
			: base(null, ElementType.Instrument)
		{
			if (instrument == null)
			{
				throw new ArgumentNullException(nameof(instrument));
			}

			this.Instrument = instrument;
		}

		public DynamicStoreInstrumentTreeElement(InstrumentData instrument, ElementType elementType)
			: base(null, elementType)
		{
			if (instrument == null)
			{
				throw new ArgumentNullException(nameof(instrument));
			}

			this.Instrument = instrument;
		}

		public InstrumentData Instrument { get; private set; }

		public override string Text
		{
			// Only the three instrument element types get text; any other type, or a missing
			// instrument, yields null.
			get
			{
				if (this.Instrument != null
					&& IsElementTypeInstrument(this.ElementType))
				{
					return InstrumentHelper.GetInstrumentText(this.Instrument);
				}

				return null;
			}

			// Assignments are ignored, including the one the base constructor makes, so the text
			// given to the text constructor is dropped.
			set
			{
			}
		}

		/// <summary>
		/// Non-tradable instruments are drawn in GrayText. Elements without an Instrument use the base color.
		/// </summary>
		public override Color ForeColor => this.Instrument == null || this.Instrument.IsTradable ? base.ForeColor : SystemColors.GrayText;

		public override bool IsSimilar(DynamicStoreTreeElement other)
		{
			// The cast cannot fail, because base.IsSimilar has already required the same runtime
			// type and && stops otherwise.
			return base.IsSimilar(other) && this.Instrument == ((DynamicStoreInstrumentTreeElement)other).Instrument;
		}

		public override DynamicStoreTreeElement Clone()
		{
			DynamicStoreInstrumentTreeElement copy;
			if (this.Instrument != null)
			{
				copy = new DynamicStoreInstrumentTreeElement(this.Instrument, this.ElementType);
			}
			else
			{
				copy = new DynamicStoreInstrumentTreeElement(this.Text, this.ElementType);
			}

			copy.ImageIndex = this.ImageIndex;
			return copy;
		}

		protected override DynamicStoreTreeElement ShallowCopyInternal()
		{
			// Uses the text constructor when Instrument is null.
			return this.Instrument != null
				? new DynamicStoreInstrumentTreeElement(this.Instrument, this.ElementType)
				: new DynamicStoreInstrumentTreeElement(this.Text, this.ElementType);
		}

		public static bool IsElementTypeInstrument(ElementType type)
		{
			switch (type)
			{
				case ElementType.Instrument:
				case ElementType.MRUInstrument:
				case ElementType.FavoriteInstrument:
					return true;
			}

			return false;
		}

		/// <summary>
		/// Requires at least three slots and a non-null Instrument. Slot 0 holds keyword matches,
		/// slot 1 holds matches on the symbol before its first ':' or '.', and slot 2 holds
		/// substring matches in the symbol, description or ISIN. A slot is replaced only when
		/// comparer.Compare(current, this) is positive. If that fails, the next, weaker test is
		/// still tried, and the method returns true at the first slot it takes.
		/// </summary>
		public bool Search(InstrumentDataPatternComparer comparer, ref DynamicStoreTreeElement[] foundNodes)
		{
			if (foundNodes.Length < 3)
			{
				return false;
			}

			var index = this.Instrument.Symbol.IndexOfAny(new[] { ':', '.' });
			// For example, "MSFT.O" gives index 4 and the name "MSFT"; a symbol with no separator,
			// or one that starts with a separator, is used whole.
			var instrumentName = index > 0 ? this.Instrument.Symbol.Substring(0, index) : this.Instrument.Symbol;

			// Search for keyword match
			if (this.Instrument.IsInKeywords(comparer.Pattern))
			{
				if (foundNodes[0] == null || comparer.Compare(((DynamicStoreInstrumentTreeElement)foundNodes[0]).Instrument, this.Instrument) > 0)
				{
					foundNodes[0] = this;
					return true;
				}
			}

			// Search for exact match prefix, e.g., 
			//  MSFT|MSFT.O|MSFT.E  - exact match would be "MSFT"
			//  IBM	|IBM.N|IBM.E	 - exact match would be "IBM"
			if (string.Compare(instrumentName, comparer.Pattern, StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				if (foundNodes[1] == null || comparer.Compare(((DynamicStoreInstrumentTreeElement)foundNodes[1]).Instrument, this.Instrument) > 0)
				{
					foundNodes[1] = this;
					return true;
				}
			}

			// Search for full match (contains) if no match is found
			if (this.Instrument.Symbol.IndexOf(comparer.Pattern, StringComparison.InvariantCultureIgnoreCase) != -1
				|| this.Instrument.Description.IndexOf(comparer.Pattern, StringComparison.InvariantCultureIgnoreCase) != -1
				|| InstrumentHelper.IsIsinCodeMatch(this.Instrument, comparer.Pattern))
			{
				if (foundNodes[2] == null || comparer.Compare(((DynamicStoreInstrumentTreeElement)foundNodes[2]).Instrument, this.Instrument) > 0)
				{
					foundNodes[2] = this;
					return true;
				}
			}

			return false;
		}

		public override bool Equals(object obj)
		{
			// A direct call with null throws, while the == operators get here only with two
			// non-null operands, because static object.Equals handles null and same-reference
			// cases itself.
			if (obj == null)
			{
				throw new ArgumentNullException(nameof(obj));
			}

			if (this.GetType() != obj.GetType())
			{
				return false;
			}

			var other = (DynamicStoreInstrumentTreeElement)obj;
			// Equality is hash equality, so any two elements whose instruments hash alike compare
			// equal.
			return this.GetHashCode() == other.GetHashCode();
		}

		public override int GetHashCode()
		{
			// Zero marks the cache as empty, so an instrument whose hash is 0 is rehashed on each
			// call, and an element without an instrument returns 0.
			if (this._hashCode == 0 && this.Instrument != null)
			{
				this._hashCode = this.Instrument.GetHashCode();
			}

			return this._hashCode;
		}

		public static bool operator ==(DynamicStoreInstrumentTreeElement element1, DynamicStoreInstrumentTreeElement element2)
		{
			return Equals(element1, element2);
		}

		public static bool operator !=(DynamicStoreInstrumentTreeElement element1, DynamicStoreInstrumentTreeElement element2)
		{
			return !Equals(element1, element2);
		}
	}
}
