namespace GARTATRO
{
    /// <summary>
    /// Texts, paths and attribute names the pages put into their controls, and application state keys.
    /// </summary>
    public static class AppKey
    {
        /// <summary>Shown in place of a stored password; posted back unchanged, it keeps the password</summary>
        public const string Bullets = "********";
        /// <summary>The attribute set on the password boxes</summary>
        public const string Attributes = "spellcheck";
        public const string Error = "An error occurred while saving.";
        public const string LabelType = "Credential";
        // Icons and labels of the credential types
        public const string SshUnix = "images/credentials/sshunix.png";
        public const string SshUnixLabel = "SSH (Unix)";
        public const string SshNetwork = "images/credentials/sshnetwork.png";
        public const string SshNetworkLabel = "SSH (network device)";
        public const string Snmp = "images/credentials/snmp.png";
        public const string SnmpLabel = "SNMP";
        public const string WmiWindows = "images/credentials/wmi.png";
        public const string WmiLabel = "Windows (WMI)";
        /// <summary>Application key of the flag that is true when the database is a SQL Server, false for the local Compact file; Global sets it</summary>
        public const string isCloudDatabase = Ls1.IsSqlServer;
        /// <summary>Application key of the console's version, read by Global from updatecheck.php</summary>
        public const string WebVersion = "updatecheck";
        /// <summary>The value a checked box posts</summary>
        public const string isChecked = "true";
        /// <summary>Value of the session's partner-setup flag that asks for the partner mail</summary>
        public const string PartnerActive = "active";
        /// <summary>Script that opens the partner mail, before and after the order reference</summary>
        public const string LsPartnerMail = "window.location.href='mailto:?subject=Order%20";
        public const string LsPartnerMailBody = "';";
    }
}
