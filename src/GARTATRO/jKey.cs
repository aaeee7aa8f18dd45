/*
 * Holds names equal to column names in the Sql statements, such as the credential query's name,
 * login and credentialtype and the server query's wins, sqlinstance, showwarning and scanabsent.
 */
namespace GARTATRO
{
    /// <summary>
    /// Names of query-string keys and columns.
    /// </summary>
    public static class jKey
    {
        public const string ID = "id";
        public const string name = "name";
        public const string login = "login";
        public const string credentialtype = "credentialtype";
        public const string wins = "wins";
        public const string sqlinstance = "sqlinstance";
        public const string showwarning = "showwarning";
        public const string scanabsent = "scanabsent";
        public const string TABLE_NAME = "TABLE_NAME";
        public const string Version = "Version";
    }
}
