namespace LS
{
    /// <summary>
    /// The SQL of the credential actions. Parameters are slots the callers fill: addexclude, credaddid and
    /// sortorder carry what each statement says. Credential types: 0 AD, 1 WMI, 2 SNMP, 3 SSH.
    /// </summary>
    public static class Scripts
    {
        // Marks the credentials as changed, so the scanning service reloads them
        public const string CMD_CREDACNT_UPDATECREDONDB = "UPDATE tsysScanCredentials SET LastChange = GETDATE()";

        public const string CMD_CREDACNT_GETCREDDETAILS = "SELECT ID, Name, Login, CredentialType, CredentialStatus FROM tblCredentials WHERE ID = @credid";
        public const string CMD_CREDACNT_DELETECREDENTIAL = "DELETE FROM tblCredentialLinks WHERE CredID = @credid; DELETE FROM tblCredentials WHERE ID = @credid";

        // A credential: username is its login, addexclude its name (an address or a group name)
        public const string CMD_CREDACNT_INSERTCREDENTIAL = "INSERT INTO tblCredentials (Login, Name, CredentialStatus, CredentialType) VALUES (@username, @addexclude, @CredentialStatus, @typecred)";
        public const string CMD_CREDACNT_INSERTCREDENTIALWITHPASSWORD = "INSERT INTO tblCredentials (Login, Name, Password, CredentialStatus, CredentialType) VALUES (@username, @addexclude, @password, @CredentialStatus, @typecred)";
        public const string CMD_CREDACNT_UPDATECREDENTIAL = "UPDATE tblCredentials SET Login = @username, Name = @addexclude";
        // A new password clears the empty-password status; an empty one is stored and sets it
        public const string CMD_CREDACNT_SETENCRYPTPASSWORD = ", Password = @password, CredentialStatus = 0";
        public const string CMD_CREDACNT_SETEMPTYPASSWORD = ", Password = @password, CredentialStatus = 1";
        public const string CMD_CREDACNT_UPDATECREDENTIAL_Part2 = " WHERE ID = @credid";

        // The scan credentials, one row: addexclude = username, credaddid = encrypted password, sortorder = the row's id
        public const string CMD_CREDACNT_GETSCANCREDID = "SELECT ID FROM tsysScanCredentials";
        public const string CMD_CREDACNT_SCANCRED1 = "UPDATE tsysScanCredentials SET WindowsUser = @addexclude";
        public const string CMD_CREDACNT_SCANCRED1_PASSWORD = ", WindowsPassword = @credaddid";
        public const string CMD_CREDACNT_SCANCRED2 = "UPDATE tsysScanCredentials SET DefaultUser = @addexclude, DefaultPassword = @credaddid";
        public const string CMD_CREDACNT_SCANCRED3 = "UPDATE tsysScanCredentials SET SnmpUser = @addexclude";
        public const string CMD_CREDACNT_SCANCRED3_PASSWORD = ", SnmpPassword = @credaddid";
        public const string CMD_CREDACNT_SCANCRED4 = "UPDATE tsysScanCredentials SET SshUser = @addexclude";
        public const string CMD_CREDACNT_SCANCRED4_PASSWORD = ", SshPassword = @credaddid";
        public const string CMD_CREDACNT_SCANCRED_END = " WHERE ID = @sortorder";

        // The credential pickers: the credentials of a type, those not yet linked to the target addexclude
        public const string CMD_CREDACNT_42 = "SELECT ID, Login AS Username, Name FROM tblCredentials WHERE CredentialType = 2 ORDER BY Login";
        public const string CMD_CREDACNT_43 = "SELECT ID, Login AS Username, Name FROM tblCredentials WHERE CredentialType = 0 AND ID NOT IN (SELECT CredID FROM tblCredentialLinks WHERE Kind = 0 AND Target = @addexclude) ORDER BY Login";
        public const string CMD_CREDACNT_44 = "SELECT ID, Login AS Username, Name FROM tblCredentials WHERE CredentialType = 1 AND ID NOT IN (SELECT CredID FROM tblCredentialLinks WHERE Kind = 1 AND Target = @addexclude) ORDER BY Login";
        public const string CMD_CREDACNT_45 = "SELECT ID, Login AS Username, Name FROM tblCredentials WHERE CredentialType = 3 AND ID NOT IN (SELECT CredID FROM tblCredentialLinks WHERE Kind = 3 AND Target = @addexclude) ORDER BY Login";
        public const string CMD_CREDACNT_46 = "SELECT ID, Login AS Username, Name FROM tblCredentials WHERE CredentialType = 0 ORDER BY Login";
        public const string CMD_CREDACNT_47 = "SELECT ID, Login AS Username, Name FROM tblCredentials WHERE CredentialType <> 0 ORDER BY Login";

        // Links of a credential (credaddid) to a target (addexclude): an AD domain, WMI, SNMP or SSH target
        public const string CMD_CREDACNT_49 = "INSERT INTO tblCredentialLinks (Kind, Target, CredID, SortOrder, Status) VALUES (0, @addexclude, @credaddid, @sortorder, @status)";
        public const string CMD_CREDACNT_50 = "INSERT INTO tblCredentialLinks (Kind, Target, CredID, SortOrder) VALUES (1, @addexclude, @credaddid, @sortorder)";
        public const string CMD_CREDACNT_51 = "INSERT INTO tblCredentialLinks (Kind, Target, CredID) VALUES (2, @addexclude, @credaddid)";
        public const string CMD_CREDACNT_52 = "INSERT INTO tblCredentialLinks (Kind, Target, CredID, SortOrder) VALUES (3, @addexclude, @credaddid, @sortorder)";
        public const string CMD_CREDACNT_92 = "INSERT INTO tblCredentialLinks (Kind, Target, CredID, SortOrder) VALUES (3, @addexclude, @credaddid, @sortorder)";
        public const string CMD_CREDACNT_53 = "SELECT CredentialType AS CredType, Login AS Username FROM tblCredentials WHERE ID = @addexclude";
        public const string CMD_CREDACNT_DELETEADDETAIL = "DELETE FROM tblCredentialAddresses WHERE LinkID = @credid; DELETE FROM tblCredentialLinks WHERE LinkID = @credid";

        // The addresses of a link
        public const string CMD_CREDACNT_INSERTADRESSTOADD = "INSERT INTO tblCredentialAddresses (LinkID, IPAddress) VALUES (@credid, @IPAddress)";
        public const string CMD_CREDACNT_UPDATEADDRESS = "UPDATE tblCredentialAddresses SET IPAddress = @credaddid WHERE AddressID = @addexclude";
        public const string CMD_CREDACNT_DELETEADDDETAIL = "DELETE FROM tblCredentialAddresses WHERE AddressID = @addexclude";

        // IP range collections linked to an AD (_1), SSH (_2) or WMI (_3) target addexclude / credaddid
        public const string CMD_CREDACNT_UPDATERANGECOL = "UPDATE tsysIPRangeCollections SET RangeColName = @RangeColName WHERE RangeColID = @RangeColId";
        public const string CMD_CREDACNT_INSERTIPRANGECOL = "INSERT INTO tsysIPRangeColLinks (Kind, Target, RangeColID) VALUES (0, @addexclude, @credaddid)";
        public const string CMD_CREDACNT_INSERTIPRANGECOL_2 = "INSERT INTO tsysIPRangeColLinks (Kind, Target, RangeColID) VALUES (3, @addexclude, @credaddid)";
        public const string CMD_CREDACNT_INSERTIPRANGECOL_3 = "INSERT INTO tsysIPRangeColLinks (Kind, Target, RangeColID) VALUES (1, @addexclude, @credaddid)";
        public const string CMD_CREDACNT_UPDATERANGEORDER = "UPDATE tsysIPRangeColLinks SET SortOrder = @addexclude WHERE Kind = 0 AND Target = @credaddid AND RangeColID = @sortorder";
        public const string CMD_CREDACNT_UPDATERANGEORDER_2 = "UPDATE tsysIPRangeColLinks SET SortOrder = @addexclude WHERE Kind = 3 AND Target = @credaddid AND RangeColID = @sortorder";
        public const string CMD_CREDACNT_UPDATERANGEORDER_3 = "UPDATE tsysIPRangeColLinks SET SortOrder = @addexclude WHERE Kind = 1 AND Target = @credaddid AND RangeColID = @sortorder";
    }
}
