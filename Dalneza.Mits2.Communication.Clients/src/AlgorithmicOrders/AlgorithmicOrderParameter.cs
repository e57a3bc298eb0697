namespace Dalneza.Mits2.Communication.Clients.AlgorithmicOrders
{
    /// <summary>
    /// One strategy parameter of an algorithmic order: the AlgorithmicOrderMetaParameter number
    /// and its value, typed by T.
    /// </summary>
    public sealed class AlgorithmicOrderParameter<T> : IAlgorithmicOrderParameter
    {
        public AlgorithmicOrderParameter(int metaParameterId, T value)
        {
            MetaParameterId = metaParameterId;
            Value = value;
        }

        public int MetaParameterId { get; private set; }

        public T Value { get; private set; }

        public object ValueAsObject
        {
            get { return Value; }
        }

        public void UpdateValue(object newValue)
        {
            Value = (T)newValue;
        }
    }
}
