/*
 * Read-only option greeks and mid-market volatility, spot and forward, plus methods that scale
 * delta, gamma, theta and vega to a given amount.
 */
namespace Dalneza.FrontEnd.ClientStation
{
  public interface IForexOptionInfo
  {
    #region Properties
    // ReSharper disable InconsistentNaming
    double Delta { get; }
    double Gamma { get; }
    double Theta { get; }
    double Vega { get; }
    double MidVolatility { get; }
    double MidSpot { get; }
    double MidForward { get; }
    #endregion

    #region Methods
    double GetDeltaAmount(double amount);
    double GetGammaAmount(double amount);
    double GetThetaAmount(double amount);
    double GetVegaAmount(double amount);
    #endregion
  }
}
