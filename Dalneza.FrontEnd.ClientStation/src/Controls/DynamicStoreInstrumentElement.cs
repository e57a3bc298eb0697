using Dalneza.FrontEnd.ClientStation.Instruments;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// Представляет объект, содержащий значение для размещения в дереве <see cref="DynamicStoreTree"/>
    /// <para>Например, цвет или время.</para>
    /// </summary>
    public class DynamicStoreInstrumentElement : DynamicStoreTreeElement
    {
        private int _hashCode;
        /// <summary>
        /// Иницализирует новый экземпляр <see cref="DynamicStoreInstrumentElement"/>.
        /// </summary>
        public DynamicStoreInstrumentElement(string text, ElementType type)
            : base(text, type)
        {
        }

        /// <summary>
        /// Иницализирует новый экземпляр <see cref="DynamicStoreInstrumentElement"/>.
        /// </summary>
        public DynamicStoreInstrumentElement(InstrumentData instrument)
            : base(null, ElementType.Instrument)
        {
            // The instrument drives Text, similarity and the hash code, so it must be present.
            if (instrument == null)
            {
                throw new System.ArgumentNullException("instrument");
            }
            this.Instrument = instrument;
        }

        /// <summary>
        /// Иницализирует новый экземпляр <see cref="DynamicStoreInstrumentElement"/>.
        /// </summary>
        public DynamicStoreInstrumentElement(InstrumentData instrument, ElementType elementType)
            : base(null, elementType)
        {
            if (instrument == null)
            {
                throw new System.ArgumentNullException("instrument");
            }
            this.Instrument = instrument;
        }
        
        /// <summary>
        /// Инструмент.
        /// </summary>
        public InstrumentData Instrument { get; private set; }

        /// <summary>
        /// Текст элемента.
        /// </summary>
        public override string Text
        {
            get
            {
                // Text comes from the instrument. It is null for elements built from text only, or
                // for element types the helper does not treat as instruments.
                if (Instrument != null && InstrumentHelper.IsElementTypeInstrument(this.ElementType))
                {
                    return InstrumentHelper.GetInstrumentText(this.Instrument);
                }
                return null;
            }
            // Assignments are ignored because the text always comes from the instrument.
            set
            {
            }
        }

        /// <summary>
        /// Текст всплывающей подсказки.
        /// </summary>
        public string ToolTipText { get; set; }

        /// <summary>
        /// Определяет является ли текущий объект подобным объекту <paramref name="other"/>.
        /// </summary>
        public override bool IsSimilar(DynamicStoreTreeElement other)
        {
            // The cast runs only after base.IsSimilar succeeds, and it throws if other is of
            // another type.
            return base.IsSimilar(other) && this.Instrument == ((DynamicStoreInstrumentElement)other).Instrument;
        }
        /// <summary>
        /// Создает точную копию текущего объекта <see cref="DynamicStoreInstrumentElement"/>.
        /// </summary>
        public override DynamicStoreTreeElement Clone()
        {
            DynamicStoreInstrumentElement result = null;
            // Elements built from text only have no instrument, and the instrument constructors
            // reject null, so the text constructor is used for them.
            if (this.Instrument != null)
            {
                result = new DynamicStoreInstrumentElement(this.Instrument, this.ElementType);
            }
            else
            {
                result = new DynamicStoreInstrumentElement(this.Text, this.ElementType);
            }
            result.ImageIndex = this.ImageIndex;
            return result;
        }
        /// <summary>
        /// Возвращает копию объекта только с заполненными обязательными полями.
        /// Используется в <see cref="DynamicStoreTree"/>.
        /// Служит для опптимизации. Копирование и сравнение объектов происходит довольно часто.
        /// Не стоит копировать и сравнивать не нужные поля.
        /// </summary>
        protected override DynamicStoreTreeElement ShallowCopyInternal()
        {
            if (this.Instrument == null)
            {
                return new DynamicStoreInstrumentElement(this.Text, this.ElementType);
            }
            return new DynamicStoreInstrumentElement(this.Instrument, this.ElementType);
        }

        /// <summary>
        /// Определяет, равен ли заданный объект <paramref name="obj"/> текущему объекту <see cref="DynamicStoreInstrumentElement"/>.
        /// </summary>
        /// <returns>
        /// Значение <c>true</c>, если указанный объект равен текущему объекту <see cref="DynamicStoreInstrumentElement"/>; иначе — <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (GetType() != obj.GetType())
            {
                return false;
            }
            DynamicStoreInstrumentElement other = (DynamicStoreInstrumentElement)obj;
            // Equality compares the instrument hash first, which keeps it consistent with
            // GetHashCode, then the instrument itself and the element type.
            return this.GetHashCode() == other.GetHashCode()
                && object.Equals(this.Instrument, other.Instrument)
                && this.ElementType == other.ElementType;
        }

        /// <summary>
        /// Возвращает хэш-код текущего объекта <see cref="DynamicStoreInstrumentElement"/>.
        /// </summary>
        /// <returns>
        /// Индекс хэш-таблицы для текущего объекта <see cref="DynamicStoreInstrumentElement"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Zero means not yet computed. Instrument is set only in a constructor, so the cached
            // value stays valid. An instrument whose hash is zero is recomputed on every call.
            if (this._hashCode == 0 && this.Instrument != null)
            {
                _hashCode = this.Instrument.GetHashCode();
            }
            return _hashCode;
        }

        /// <summary>
        /// Операция сравнения двух объектов <see cref="DynamicStoreInstrumentElement"/>.
        /// </summary>
        public static bool operator ==(DynamicStoreInstrumentElement element1, DynamicStoreInstrumentElement element2)
        {
            // object.Equals handles null on either side before calling the overridden Equals.
            // Using == here would recurse.
            return object.Equals(element1, element2);
        }

        /// <summary>
        /// Операция сравнения двух объектов <see cref="DynamicStoreInstrumentElement"/>.
        /// </summary>
        public static bool operator !=(DynamicStoreInstrumentElement element1, DynamicStoreInstrumentElement element2)
        {
            return !object.Equals(element1, element2);
        }
    }
}
