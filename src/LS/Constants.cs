namespace LS
{
    /// <summary>
    /// Values the credential pages and their browser script agree on.
    /// </summary>
    public static class Constants
    {
        // Credential types, as stored with a credential and sent as typecred (see Credentialsactions.GetType)
        public const int CREDENTIALTYPE_AD = 0;
        public const int CREDENTIALTYPE_WMI = 1;
        public const int CREDENTIALTYPE_SNMPv1v2 = 2;
        public const int CREDENTIALTYPE_SSH = 3;

        /// <summary>What a password box holds and sends back while the stored password is left unchanged</summary>
        public const string CLIENT_HIDDEN_VALUE = "**********";
        /// <summary>What a ticked check box sends</summary>
        public const string CLIENT_CHECKED_VALUE = "on";

        // The kinds of scan credential, as sent (lower case) in searchvalue
        public const string SCANCRED_WINDOWS = "windows";
        public const string SCANCRED_DEFAULT = "default";
        public const string SCANCRED_SNMP = "snmp";
        public const string SCANCRED_SSH = "ssh";
    }
}
