namespace Dalneza.Mits2.Communication.Clients.Enums
{
    /// <summary>
    /// The numbers are identifiers sent to the server, and 20 to 26 are skipped. Keep the existing
    /// values when adding members.
    /// </summary>
    public enum AlgorithmicOrderMetaParameter {
        ExecInst = 1,
        EffectiveTime = 2,
        ExpireTime = 3,
        Price = 4,
        ParticipationRate = 5,
        TargetVolumeReference = 6,
        ExcludeAuctions = 7,
        TighterToTargetSchedule = 8,
        TriggerPx = 9,
        ATSAccessType = 10,
        DarkBlockLimitPrice = 11,
        MinVolumeProportion = 12,
        StrategyUrgency = 13,
        MinQty = 14,
        MaxFloor = 15,
        MaxFloorPercent = 16,
        TimeInForce = 17,
        NighthawkAllocationRate = 18,
        IncludeAuctions = 19,

        ExecutionStyle = 27
    }
}
