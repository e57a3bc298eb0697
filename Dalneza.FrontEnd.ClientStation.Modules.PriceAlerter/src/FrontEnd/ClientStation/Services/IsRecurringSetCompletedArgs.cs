/*
 * Mutable pair holding an alert definition ID and a recurrence flag, set through the constructor
 * or the public setters.
 */
namespace Dalneza.FrontEnd.ClientStation.Services
{
    public class IsRecurringSetCompletedArgs
    {
        public IsRecurringSetCompletedArgs(int alertDefinitionId, bool isReccuring)
        {
            AlertDefinitionId = alertDefinitionId;
            IsReccuring = isReccuring;
        }

        public int AlertDefinitionId { get; set; }

        public bool IsReccuring { get; set; }
    }
}
