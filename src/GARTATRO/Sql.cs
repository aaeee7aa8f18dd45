namespace GARTATRO
{
    /// <summary>
    /// The SQL of the pages in GARTATRO.CF, by subject.
    /// </summary>
    public static partial class Sql
    {
        /// <summary>The credentials (tblCredentials; types 1 SSH Unix, 2 SSH network device, 3 SNMP, 4 WMI)</summary>
        public static class Credentials
        {
            public const string Credential = "SELECT Name AS name, Login AS login, CredentialType AS credentialtype FROM tblCredentials WHERE ID = @credID";
            public const string UpdateChangeCredsWithNoPass = "UPDATE tblCredentials SET Name = @name, Login = @login WHERE ID = @ID";
            public const string UpdateChangeCreds = "UPDATE tblCredentials SET Name = @name, Login = @login, Password = @password, CredentialStatus = @passwordchanged WHERE ID = @ID";
        }
    }
}
