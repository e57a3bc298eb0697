/*
 * A pair of margin field and numeric value that can be frozen: each setter calls CheckReadOnly
 * before storing, and AsReadOnly returns a frozen copy.
 */
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
    public sealed class MarginInfoData : FreezableObject
    {
        private MarginInfoType _field;
        private double _value;

        public MarginInfoData(MarginInfoType field, double value)
        {
            _field = field;
            _value = value;
        }

        /// <summary>
        /// Copies both fields directly; the new instance does not call MakeReadOnly, so it starts
        /// writable even if the source is frozen.
        /// </summary>
        public MarginInfoData(MarginInfoData source)
        {
            _field = source._field;
            _value = source._value;
        }

        public MarginInfoType Field
        {
            get { return _field; }
            set
            {
                CheckReadOnly();
                _field = value;
            }
        }

        public double Value
        {
            get { return _value; }
            set
            {
                CheckReadOnly();
                _value = value;
            }
        }

        /// <summary>
        /// Unlike the list types, this always builds a new instance, even when this object is
        /// already read-only.
        /// </summary>
        public MarginInfoData AsReadOnly()
        {
            var outp= new MarginInfoData(this);
            outp.MakeReadOnly();
            return outp;
        }
    }
}
