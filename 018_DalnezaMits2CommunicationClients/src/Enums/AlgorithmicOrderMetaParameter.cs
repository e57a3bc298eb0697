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

        ExecutionStyle = 27,

        // Further names the ClientStation framework (012) uses; the aliases share the value of
        // the member they name, the others have values of their own.
        DarkBlockCross = 40,
        DarkPosting = 41,
        DisplayQuantityDepth = MaxFloorPercent,
        DisplayQuantityShares = MaxFloor,
        EndTime = ExpireTime,
        Excluded = 42,
        IWouldLevels = 43,
        LimitPrice = Price,
        MinQuantity = MinQty,
        MinVolume = MinVolumeProportion,
        StartTime = EffectiveTime,
        TargetSchedule = TighterToTargetSchedule,
        Urgency = StrategyUrgency,
        VolumeLimit = ParticipationRate,
        VolumeReference = TargetVolumeReference,
        // The Shell (013) matches these by name in trade confirmation texts, so they have values
        // of their own.
        VolRef = 44,
        ExcludedAuctions = 45,
        DisplayQuantity = 46,
        IWouldPrice = 47,
    }
}
