namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// State of a downloadable file compared with the version the server offers.
    /// </summary>
    public enum FileState
    {
        /// <summary>
        /// Undetermined is the default value, 0: the file has not been checked yet.
        /// </summary>
        Undetermined,
        Uninitialized,
        Unknown,
        UpToDate,
        NotDownloaded,
        NewerVersionFound,
        OnlyOlderVersionFound,
        UpdateAvailable,
        UpdateRequired,
        UpdateFromServerAvailable,
        ForceUpdate,
        BelowMininumVersion,
        DifferentFilesWithSameVersion,
        LocalFileCorrupt,
        ClientFileMissing,
        DataFileMissing,
        DoesNotExists,
        NotRelevant
    }
}
