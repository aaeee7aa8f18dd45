namespace GARTATRO.CF
{
    /// <summary>
    /// Application state keys and fixed values of the configuration pages.
    /// </summary>
    public static class AppKey
    {
        /// <summary>Application key of the flag that is true when the database is a SQL Server, false for the local Compact file; Global sets it</summary>
        public const string isCloudDatabase = Ls1.Osoid;
        /// <summary>Application key of the console's version, read by Global from updatecheck.php</summary>
        public const string WebVersion = "updatecheck";
        /// <summary>The value a checked box posts</summary>
        public const string isChecked = "true";
        /// <summary>Shown in place of a stored password; posted back unchanged, it keeps the password</summary>
        public const string Bullets = "********";
        /// <summary>Value of the session's partner-setup flag that asks for the partner mail</summary>
        public const string PartnerActive = "active";
        /// <summary>Script that opens the partner mail, before and after the order reference</summary>
        public const string LsPartnerMail = "window.location.href='mailto:?subject=Order%20";
        public const string LsPartnerMailBody = "';";
    }
}
