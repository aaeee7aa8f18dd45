namespace Validation
{
    /// <summary>
    /// Where the console keeps how its site signs visitors in: the registry key and value that hold the
    /// sign-in mode, and the mode in which visitors are not asked for credentials (anonymous access).
    /// </summary>
    public static class Execute
    {
        public const string logonModePath = @"HKEY_LOCAL_MACHINE\SOFTWARE\LS\WebConsole";
        public const string logonMode = "LogonMode";
        public const string requestNoCrdential = "Anonymous";
    }
}
