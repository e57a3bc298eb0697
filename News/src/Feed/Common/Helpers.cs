namespace News.Feed.Common
{
    /// <summary>
    /// Provides common helper methods.
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// Determines if a particular client IP address is "internal" i.e. within the white list of IP addresses which 
        /// should be allowed access.
        /// Returns false if ipAddress is null or not in format "x.x.x.x".
        /// Note: This has only been tested with IPv4 address format.
        /// </summary>
        public static bool IsClientIPAddressInternal(string ipAddress, string internalIPAddresses)
        {
            if (string.IsNullOrEmpty(ipAddress) || ipAddress.Length < 7 || ipAddress.Length > 15)
                return false;

            string[] exclusionStringArray = internalIPAddresses.Split(';');
            foreach (string exclusionString in exclusionStringArray)
            {
                string exclusionIPAddress = exclusionString.Trim();
                if (exclusionIPAddress.EndsWith(@"*", System.StringComparison.OrdinalIgnoreCase))
                {
                    // '*' matches group of IP addresses
                    exclusionIPAddress = exclusionIPAddress.Remove(exclusionIPAddress.Length - 1); // Remove the *

                    if (ipAddress.StartsWith(exclusionIPAddress, System.StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
                else if (ipAddress == exclusionIPAddress)
                {
                    // Full IP address on white list
                    return true;
                }
            }
            return false;
        }
    }
}
