/*
 * Column name strings for product area data rows: the area id, its name and translated name, the
 * instrument and subtype masks, the complexity, the product classification id and whether the
 * appropriateness test was passed.
 */
namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Contains column names for the ClientProductAreaData.
    /// </summary>
    public static class ClientProductAreaDataColumns
    {
        public const string ProductAreaId = "ProductAreaID";
        public const string InstrumentMask = "InstrumentMask";
        public const string InstrumentSubTypeMask = "InstrumentSubTypeMask";
        public const string Complexity = "Complexity";
        public const string ProductClassificationId = "ProductClassificationID";
        public const string ProductAreaName = "ProductAreaName";
        public const string ProductAreaNameTranslated = "ProductAreaNameTranslated";
        public const string AppropriatenessTestPassed = "AppropriatenessTestPassed";
    }
}
