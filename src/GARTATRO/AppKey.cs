namespace GARTATRO
{
    /// <summary>
    /// Texts, paths and attribute names the pages put into their controls.
    /// </summary>
    public static class AppKey
    {
        /// <summary>What a password box shows while the stored password is left unchanged</summary>
        public const string Bullets = "\u2022\u2022\u2022\u2022\u2022\u2022\u2022\u2022";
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
    }
}
