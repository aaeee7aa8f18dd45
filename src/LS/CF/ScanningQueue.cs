/*
 * Fills a scanning-queue view for one scan server through ref parameters. It returns the server
 * list, the chosen server and its row, the license edition name, and the IP-scan and
 * connecting-scan queues with counts of their active entries.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;

namespace LS.CF
{
    public static class ScanningQueue
    {
        public static void Load(
            ref DataTable Ipscanp, ref int Ipscanproc,
            ref string Scanserver, ref DataRow Serverinfo,
            ref DataTable Servers,
            ref DataTable Windowsscanning, ref int Windowsscanproc,
            ref string license
            )
        {
            Servers = DB.ExecuteDataset("LSCoreSelectScanservers");
            Scanserver = HttpContext.Current.Request["scanserver"] ?? Servers.Rows[0]["servername"].ToString();

            foreach (DataRow r in Servers.Rows)
            {
                // Names are compared case-insensitively. If none matches, Serverinfo keeps the
                // value the caller passed in.
                if (r["servername"].ToString().ToLowerInvariant() == Scanserver.ToLowerInvariant())
                {
                    Serverinfo = r;
                    break;
                }
            }
            license = User.Current().License.Edition.ToString();

            Ipscanp = DB.ExecuteDataset("LSCoreWINSelectActiveIPscanToCommence", DB.NewDBParameter("@scanner", Scanserver));
            Windowsscanning = DB.ExecuteDataset("LSCoreWINSelectActiveConnectingScan", DB.NewDBParameter("@scanner", Scanserver));

            // Counts rows whose IPResult is exactly 'In Progress'; the next line counts rows whose
            // state is 1.
            Ipscanproc = Ipscanp.Select("IPResult = 'In Progress'").Count(); //IPR
            Windowsscanproc = Windowsscanning.Select("state = 1").Count(); //WIN
        }
    }
}
