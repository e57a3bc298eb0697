/*
 * Defines seven string constants used as parameter keys for a selected price alert's definition
 * id, condition, comment, active flag, price, expiry date and recurring flag.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.ModuleInfo
{
    internal class PriceAlerterDetailsInfo
    {
        public sealed class Parameters
        {
            /// <summary>
            /// Only this key lacks the PA_ prefix that the other six keys carry.
            /// </summary>
            public const string AlertDefinitionId = "AlertDefinitionId";
            public const string SelectedAlertCondition = "PA_SelectedAlertCondition";
            public const string SelectedAlertComment = "PA_SelectedAlertComment";
            public const string SelectedAlertIsActive = "PA_SelectedAlertIsActive";
            public const string SelectedAlertPrice = "PA_SelectedAlertPrice";
            public const string SelectedAlertExpiryDate = "PA_SelectedAlertExpiryDate";
            public const string SelectedAlertIsReccuring = "PA_SelectedAlertIsReccuring"; 

            /// <summary>
            /// The private constructor means no instance is ever created, so the class serves only
            /// as a holder for its constants.
            /// </summary>
            private Parameters()
            { }
        }
    }
}
