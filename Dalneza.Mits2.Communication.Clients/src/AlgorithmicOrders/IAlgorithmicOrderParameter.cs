/*
 * Describes an order parameter identified by MetaParameterId, whose untyped value can be read and
 * replaced.
 */
namespace Dalneza.Mits2.Communication.Clients.AlgorithmicOrders {
    public interface IAlgorithmicOrderParameter{
        int MetaParameterId { get; }
        object ValueAsObject { get; }
        void UpdateValue(object newValue);
    }
}
