using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
    /// <summary>
    /// The partner's trading keyboard disclaimer, which the user accepts before keyboard trading
    /// is enabled.
    /// </summary>
    internal class TradingKeyboardWarning : Warning
    {
        /// <summary>
        /// OK when the user accepts the disclaimer; None when the partner has no disclaimer text,
        /// so it cannot be shown.
        /// </summary>
        public static DialogResult ShowTradingKeyboardWarning(IWin32Window owner)
        {
            string disclaimer = ClientStation.Resources.GetString(PartnerStrings.TradingKeyboardDisclaimer);
            if (string.IsNullOrEmpty(disclaimer))
            {
                return DialogResult.None;
            }

            using (var warning = new TradingKeyboardWarning())
            {
                warning.Text = ClientStation.Resources.GetString(PartnerStrings.WarningTitle);
                warning.richTextBoxWarning.Text = disclaimer;
                return warning.ShowDialog(owner);
            }
        }
    }
}
