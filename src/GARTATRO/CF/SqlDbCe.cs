namespace GARTATRO.CF
{
    /// <summary>
    /// The database options page's mode that runs a SQL script.
    /// </summary>
    public static class SqlDbCe
    {
        /// <summary>Value of the request key Akey.DataSourceSystem</summary>
        public const string TypeUrl = "sqldbce";
    }
}
