namespace Dalneza.Mits2.Communication.Clients.Internal
{
    /// <summary>
    /// One sector record of the sectors instrument file; sectors form a tree through
    /// ParentSectorId.
    /// </summary>
    public sealed class SectorBaseData
    {
        public SectorBaseData()
        {
            SectorId = -1;
            ParentSectorId = -1;
        }

        public int SectorId { get; set; }
        public int ParentSectorId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
