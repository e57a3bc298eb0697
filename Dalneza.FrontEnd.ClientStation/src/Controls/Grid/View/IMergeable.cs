using System;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// Interface for objects that may be merged with another object of the same type
    /// </summary>
    public interface IMergeable<TType> : ICloneable
    {
        /// <summary>
        /// Return a new object that results from merging this object with the specified objectToMerge.
        /// </summary>
        TType Merge(TType objectToMerge);
    }
}
