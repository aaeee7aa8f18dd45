namespace GARTATRO.CF
{
    /// <summary>
    /// Names shared by the configuration pages: each is at once the request key, the control ID and the
    /// column of the loaded row, so the page, its posted form and its SQL agree on them.
    /// </summary>
    public static class Akey
    {
        /// <summary>Request key of the chosen scan server</summary>
        public const string SCANSERVER = "scanserver";
        /// <summary>ID of the content placeholder of the main master page and of the configuration master nested in it</summary>
        public const string Content = "ContentPlaceHolder1";
        /// <summary>Css class of a control that is not shown</summary>
        public const string Hidden = "hidden";
        public const string ID = "ID";
        public const string Name = "Name";
        public const string UserName = "UserName";
        public const string Domain = "Domain";
        public const string LdaSrv = "LdaSrv";
        public const string LdaDir = "LdaDir";
        public const string LdaUsr = "LdaUsr";
        public const string LdaPwd = "LdaPwd";
        public const string LdaCheck = "LdaCheck";
        public const string LdaLdaps = "LdaLdaps";
        public const string ResetPic = "ResetPic";
        public const string ErrorPic = "ErrorPic";
        public const string InfoPic = "InfoPic";
        public const string DebugPic = "DebugPic";
        public const string NetworkPic = "NetworkPic";
        public const string DetailsPic = "DetailsPic";
        public const string chkWins = "chkWins";
        public const string scan_absent = "scan_absent";
        public const string delete_inactivecomptrigger = "delete_inactivecomptrigger";
        public const string chkevery = "chkevery";
        public const string chkagentscan = "chkagentscan";
        public const string chkagentlog = "chkagentlog";
        public const string chkagentupdate = "chkagentupdate";
        public const string chkagentremove = "chkagentremove";
        public const string chkwmi = "chkwmi";
        public const string chkssh = "chkssh";
        public const string txt_sqlinstance = "txt_sqlinstance";
        public const string show_warning = "show_warning";
        public const string txt_description = "txt_description";
        public const string AgentDays = "AgentDays";
        public const string LoadDBOne = "LoadDBOne";
        public const string LoadDBTwo = "LoadDBTwo";
        public const string Ftp = "Ftp";
        public const string FtpUser = "FtpUser";
        public const string FtpPass = "FtpPass";
        public const string FtpPwc = "FtpPwc";
        public const string ftp_notify = "ftp_notify";
        /// <summary>Request key that picks the mode of the database options page</summary>
        public const string DataSourceSystem = "datasource";
        /// <summary>Request key of the SQL script the database options page runs</summary>
        public const string SQLSTRING = "sqlstring";
    }
}
