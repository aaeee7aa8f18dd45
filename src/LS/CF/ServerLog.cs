/*
 * Fills the ref parameters with the server list from select8 and, through select19, the rows for
 * one scan server, taken from the request or else from the first listed server.
 */
using System.Data;
using System.Web;
using System.Data.SqlClient;

namespace LS.CF
{
    public static class ServerLog
    {
        public static void Load(ref DataTable servers, ref string scanserver, ref DataTable result)
        {
            HttpContext c = HttpContext.Current;
            servers = DB.ExecuteDataset("select8");
            scanserver = c.Request["scanserver"];
            if (scanserver == null)
            {
                scanserver = servers.Rows[0]["scanserver"].ToString();
            }
            result = DB.ExecuteDataset("select19", DB.NewDBParameter("scanserver", scanserver));
        }

    }
}
