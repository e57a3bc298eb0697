namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Base
{
    /// <summary>
    /// Defines a TreeItem interface
    /// </summary>
    public interface IModelItem<TModelType>
    {
        /// <summary>
        /// The wrapped model object. The indexer reads and writes its properties by name.
        /// </summary>
        TModelType WrappedObject { get; }

        object this[string propertyName] { get; set; }
    }
}
