namespace GARTATRO.CF
{
    /// <summary>
    /// Session state keys of the configuration pages.
    /// </summary>
    public static class SessionKey
    {
        /// <summary>Session key of the current WebUser</summary>
        public const string User = Ls1.User;
        /// <summary>Session key of the partner-setup flag</summary>
        public const string PartnerSetup = "PartnerSetup";
    }
}
