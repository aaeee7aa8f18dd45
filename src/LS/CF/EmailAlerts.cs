/*
 * Fills the four tables behind the e-mail alert settings from the database and resolves the scan
 * server, preferring the request's site value.
 */
using System;
using System.Data;
using System.Web;

namespace LS.CF
{
    public static class EmailAlerts
    {
        public static void Load(ref DataTable tsysEventAlerts, ref DataTable reports, ref DataTable mailgroups, ref DataTable servers, ref string scanserver)
        {
            if (scanserver == null)
                throw new ArgumentNullException("scanserver");

            servers = DB.ExecuteDataset("SELECT sitename, scanserver FROM tblsites");
            // Without a site value in the request, the first tblsites row supplies it, so an empty
            // tblsites makes Rows[0] throw.
            scanserver = HttpContext.Current.Request["site"] ?? servers.Rows[0]["scanserver"].ToString();

            mailgroups = DB.ExecuteDataset("SELECT * FROM tblmailgroups ORDER BY reporttype, groupname");

            reports = DB.ExecuteDataset("SELECT * FROM tlkpcustomreports WHERE deletechk = 0 ORDER BY reporttype, reportname");
            tsysEventAlerts = DB.ExecuteDataset("SELECT * FROM tsysEventAlerts");
        }
    }
}
