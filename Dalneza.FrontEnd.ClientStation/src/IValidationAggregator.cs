/*
 * Combines several validators into one IValidator that can also be disposed. Members can be added
 * and removed one at a time, as a range, or all at once.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Summary description for IValidationAggregator.
    /// </summary>
    public interface IValidationAggregator : IValidator, IDisposable
    {
        void AddValidator(IValidator validator);

        void RemoveValidator(IValidator validator);

        void AddValidatorRange(params IValidator[] validators);

        void RemoveValidatorRange(params IValidator[] validators);
        void RemoveAllValidators();
    }
}
