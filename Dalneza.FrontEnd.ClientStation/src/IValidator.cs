using System;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// A validator defines a validatable object.
    /// </summary>
    /// <remarks>This class actually does not perform validation.</remarks>
    public interface IValidator
    {
        /// <summary>
        /// The result is computed elsewhere; subscribe to the event to learn when it changes.
        /// </summary>
        IValidationResult ValidationResult { get; }
        event EventHandler ValidationResultChanged;
    }
}
