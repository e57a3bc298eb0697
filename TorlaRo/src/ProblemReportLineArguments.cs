/*
 * Holds the problem-report options from the command line, turning the client and user id texts
 * into integers and clearing Valid when either fails.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    internal class ProblemReportLineArguments
    {
        public Boolean Enabled { get; set; }
        public Int32 ClientId { get; private set; }
        public Int32 UserId { get; private set; }
        public String Workspace { get; private set; }
        public Boolean Valid { get; private set; }

        public ProblemReportLineArguments()
        {
        }

        public ProblemReportLineArguments(bool enabled, string clientId, string userId, string workspace)
        {
            Enabled = enabled;
            Valid = true; // may be modified during Parse method in next line
            ClientId = Parse(clientId);
            UserId = Parse(userId);
            Workspace = workspace;
        }

        /// <summary>
        /// Returns 0 for null or non-integer text, because TryParse leaves result at zero on
        /// failure. Valid is only ever set false here, never back to true.
        /// </summary>
        private int Parse(String text)
        {
            Int32 result;
            if (!Int32.TryParse(text, out result))
                Valid = false;
            return result;
        }
    }
}
