namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Remedies offered to the user with a <see cref="ClientStationException"/>.
    /// </summary>
    public enum ErrorRemedies
    {
        None
    }
}
