/*
 * Holds a price split into three text parts: first part, pips and deci-pips. Constructors and
 * setters turn null into an empty string, so every part is always non-null.
 */
namespace Dalneza.FrontEnd.ClientStation
{
    public class PriceParts
    {
        private string _first;
        private string _pips;
        private string _deciPips;


        public PriceParts() : this("", "", "")
        {
        }

        public PriceParts(string first, string pips) : this(first, pips, "")
        {
        }

        public PriceParts(string first, string pips, string deciPips)
        {
            _first = first != null ? first : "";
            _pips = pips != null ? pips : "";
            _deciPips = deciPips != null ? deciPips : "";
        }

        public PriceParts(PriceParts orig) : this(orig._first, orig._pips, orig._deciPips)
        {}

        /// <summary>
        /// Clears pips and deci-pips so that the whole price sits in the first part.
        /// </summary>
        public void SetFirstPartOnly(string first)
        {
            First = first;
            Pips = "";
            DeciPips = "";
        }

        public string First
        {
            get { return _first; }
            set { _first = value != null ? value : ""; }
        }

        public string Pips
        {
            get { return _pips; }
            set { _pips = value != null ? value : ""; }
        }

        public string DeciPips
        {
            get { return _deciPips; }
            set { _deciPips = value != null ? value : ""; }
        }

        /// <summary>
        /// Copies the three strings into a new instance, so later setter calls on either object
        /// leave the other unchanged.
        /// </summary>
        public PriceParts Clone()
        {
            return new PriceParts(this);
        }
    }
}
