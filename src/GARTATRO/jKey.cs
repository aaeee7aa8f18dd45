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
    }
}
