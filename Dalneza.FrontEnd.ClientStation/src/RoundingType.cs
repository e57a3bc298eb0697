namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Example: with AwayFromZero, 2.5 becomes 3 and -2.5 becomes -3; with TowardsZero both become
    /// 2 and -2.
    /// </summary>
    public enum RoundingType
    {
        AwayFromZero,  // 0.5x => 1, -0.5x => -1
        TowardsZero,   // 0.5x => 0, -0.5x => 0

        // Further members the callers use.
        Up,
    }
}
