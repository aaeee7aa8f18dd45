namespace GARTATRO.CF
{
    /// <summary>
    /// The database options page's mode that shows the size of the database.
    /// </summary>
    public static class SqlDb
    {
        /// <summary>Value of the request key Akey.DataSourceSystem</summary>
        public const string TypeUrl = "sqldb";
    }
}
