namespace Dalneza.FrontEnd.ClientStation.Services
{
    using System;

    using Dalneza.FrontEnd.ClientStation.Services.PriceAlerter;

    /// <summary>
    /// The user settings update completed callback.
    /// </summary>
    /// <param name="result">
    /// The result.
    /// </param>
    /// <param name="userSettings">
    /// The user settings.
    /// </param>
    /// <param name="cancelled">
    /// The cancelled.
    /// </param>
    /// <param name="error">
    /// The error.
    /// </param>
    public delegate void UserSettingsUpdateCompletedCallback(int result,
                                                             UserSettings userSettings,
                                                             bool cancelled,
                                                             Exception error);
}
