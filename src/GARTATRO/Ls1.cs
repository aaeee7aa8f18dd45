namespace GARTATRO
{
    /// <summary>
    /// Application and session state keys that DB reads; their values are the keys Global and User set.
    /// </summary>
    public static class Ls1
    {
        /// <summary>Application key of the flag that is true when the database is SQL Server</summary>
        public const string IsSqlServer = "sqlserverce";
        /// <summary>Application key of the connection string</summary>
        public const string Connection = "Constring";
        /// <summary>Session key of the current WebUser</summary>
        public const string User = "User";
    }
}
