/*
 * Answers a queue-status request for one scan server with a JSON dictionary keyed by field name,
 * each value a list of string arrays. The server row comes from a lookup by the scanserver field,
 * or is the first server when that field is absent. Its name then selects the IP-scan and
 * connecting-scan queues. The reply carries server state, last-seen and start times in the user's
 * date-time format, service state, queue counts, and up to 50 rows of each queue.
 */
using LS.WS.Exclude;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;

namespace LS.CF
{
    public static class ScanningQueueActions
    {
        public static void Load(object sender, EventArgs e)
        {
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            // Rows[0] throws if the lookup returns no rows, for example for an unknown server
            // name, and nothing here catches it.
            DataRow drserver = context.Request["scanserver"] == null ?
                                DB.ExecuteDataset("LSCoreWINSelectFirstScanServers").Rows[0] :
                                DB.ExecuteDataset("LSCoreWINSelectScanserver", DB.NewDBParameter("@servername", context.Request["scanserver"])).Rows[0];

            var scanserver = drserver["servername"].ToString();
            var ipScans = DB.ExecuteDataset("LSCoreWINSelectActiveIPscanToCommence", DB.NewDBParameter("@scanner", scanserver));
            var connectingScans = DB.ExecuteDataset("LSCoreWINSelectActiveConnectingScan", DB.NewDBParameter("@scanner", scanserver));

            var ipscanproc = ipScans.Select("IPResult = 'In Progress'").Count(); //IPR
            var iscanproc = connectingScans.Select("state = 1").Count(); //WIN

            var jsResponse = new Dictionary<string, List<string[]>>();

            // 1 when General.ServiceDown returns false for this server, otherwise 0.
            var windowsrunning = General.ServiceDown(scanserver) ? 0 : 1;

            jsResponse.Add("ServerStatus", new List<string[]> { new[] { drserver["serverstate"].ToString() } });
            // These casts need real DateTime values; a DBNull in either column makes the cast
            // throw.
            jsResponse.Add("LastTimeSeen", new List<string[]> { new[] { ((DateTime)drserver["TimeStampServerState"]).ToString(User.Current().DateFormatTime) } });
            jsResponse.Add("LastTimeStart", new List<string[]> { new[] { ((DateTime)drserver["ServerStart"]).ToString(User.Current().DateFormatTime) } });
            jsResponse.Add("ServerServiceState", new List<string[]> { new[] { windowsrunning.ToString() } });
            jsResponse.Add("ShowQueuePendingJobs", new List<string[]> { new[] { ipscanproc.ToString() } }); //IPR
            // Pending is the total minus in-progress. For example, 12 IP-scan rows with 3 'In
            // Progress' send 3 here and 9 as pending.
            jsResponse.Add("ScanningPending", new List<string[]> { new[] { (ipScans.Rows.Count - ipscanproc).ToString() } }); //IPR
            jsResponse.Add("ShowQueueActiveJobs", new List<string[]> { new[] { iscanproc.ToString() } }); //WIN
            jsResponse.Add("ScanningActive", new List<string[]> { new[] { (connectingScans.Rows.Count - iscanproc).ToString() } }); //WIN

            jsResponse.Add("IpscandpList", ToJs(ipScans));
            jsResponse.Add("IpscandpList_Actived", ToJs(connectingScans));

            p.Response.Write(JSONHelper.ToJSON(jsResponse));
        }

        /// <summary>
        /// Converts only the first 50 rows, each as hostname, IP, domain or workgroup, status and
        /// result. Both queue tables must have these columns.
        /// </summary>
        private static List<string[]> ToJs(DataTable t)
        {
            var rows = new List<string[]>();
            var count = 50;

            if (t.Rows.Count < count) count = t.Rows.Count;

            for (var j = 0; j < count; j++)
            {
                var row = new[]{ t.Rows[j]["Hostname"].ToString(),
                                t.Rows[j]["IP"].ToString(),
                                t.Rows[j]["Domainworkgroup"].ToString(),
                                t.Rows[j]["IPStatus"].ToString(),
                                t.Rows[j]["IPResult"].ToString()};
                rows.Add(row);
            }

            return rows;
        }
    }
}
