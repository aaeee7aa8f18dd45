namespace GARTATRO
{
    public static partial class Sql
    {
        /// <summary>SQL of the database server page: the scan servers' settings in serverconfig, whose id is the server's name.</summary>
        public static readonly ServerStatements Server = new ServerStatements();

        public sealed class ServerStatements
        {
            /// <summary>The servers to choose from, column name</summary>
            public readonly string Servers = "SELECT id AS name FROM serverconfig ORDER BY id";

            /// <summary>The settings of server @ID under the names of the page's controls</summary>
            public readonly string Server = "SELECT id AS ID, id AS Name, domain AS Domain, ldapserver AS LdaSrv, ldapdirectory AS LdaDir, ldapuser AS LdaUsr, " +
                "reset AS ResetPic, dscan AS DetailsPic, error AS ErrorPic, info AS InfoPic, nscan AS NetworkPic, debug AS DebugPic, ldapauth AS LdaCheck, ldapssl AS LdaLdaps, " +
                "wins, instance AS sqlinstance, showwarn AS showwarning, scansabs AS scanabsent, deleteinactive AS delete_inactivecomptrigger, agentscan AS chkevery, agent AS chkagentscan, " +
                "agentlog AS chkagentlog, agentupdate AS chkagentupdate, agentremove AS chkagentremove, ftpnotify AS ftp_notify, agent_days AS AgentDays, loaddbone AS LoadDBOne, loaddbtwo AS LoadDBTwo, " +
                "ftpsite AS Ftp, ftpuser AS FtpUser, ftppwc AS FtpPwc FROM serverconfig WHERE id = @ID";

            /// <summary>How many other servers than @Server scan with the agent: only one may</summary>
            public readonly string Query = "SELECT COUNT(*) FROM serverconfig WHERE agent = 1 AND id <> @Server";
        }
    }
}
