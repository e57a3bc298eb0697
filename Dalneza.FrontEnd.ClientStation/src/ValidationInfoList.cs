/*
 * Exposes a list of validation info items read-only; it wraps the given list without copying, so
 * later changes show through.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Dalneza.FrontEnd.ClientStation
{
    public sealed class ValidationInfoList : ReadOnlyCollection<IValidationInfo>
    {
        public ValidationInfoList(IList<IValidationInfo> collection)
            : base(collection)
        {
        }
    }
}
