/*
 * Mutable pair holding an alert definition ID and an enabled flag, set through the constructor or
 * the public setters.
 */
namespace Dalneza.FrontEnd.ClientStation.Services
{
    public class EnabledCompletedArgs
    {
        public EnabledCompletedArgs(int alertDefinitionId, bool enabled)
        {
            AlertDefinitionId = alertDefinitionId;
            Enabled = enabled;
        }

        public int AlertDefinitionId { get; set; }

        public bool Enabled { get; set; }
    }
}
