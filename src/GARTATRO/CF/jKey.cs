namespace GARTATRO.CF
{
    /// <summary>
    /// Column names of the rows the configuration pages read.
    /// </summary>
    public static class jKey
    {
        public const string name = "name";
        public const string wins = "wins";
        public const string sqlinstance = "sqlinstance";
        public const string showwarning = "showwarning";
        public const string scanabsent = "scanabsent";
        public const string TABLE_NAME = "TABLE_NAME";
        public const string Version = "Version";
    }
}
