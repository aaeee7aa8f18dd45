/*
 * Reports the scan state of one asset on one scan server back to the caller through three ref
 * flags. When the request asks for all servers instead, it writes a JSON status of the active scan
 * server straight to the response. Load reads assetid, destination and type from the request and
 * picks a pair of numbered ScanQueue tables from type. It checks the higher-numbered table for a
 * running scan before counting the queue position in the lower one. Each return path sets at most
 * one of inprogress, placeinqueue or serverdown, and the caller's values stay untouched when no
 * queue row matches.
 */
using System;
using System.Data;
using System.Web;
namespace LS.WS
{
    public static class FirstRunScan
    {
        /// <summary>
        /// The three ref parameters act only as outputs and Load never resets them, so the caller
        /// must initialise them before the call.
        /// </summary>
        public static void Load(object sender, EventArgs e, ref bool inprogress, ref int placeinqueue, ref bool serverdown)
        {
            HttpContext context = HttpContext.Current;
            // Any marktchecked value other than all, including a missing one, takes the per-asset
            // path; the value all switches to the server-wide JSON report in GetServerstatus.
            if (context.Request["marktchecked"] != "all") {
                object inProgressServer = null;
                DataTable dt;
                object queueCount = null;
                if (context.Request["type"] != null) {
                    // type is 3 for any non-null value other than perform, which maps to 1. The
                    // in-progress check uses table type+1, e.g. ScanQueue2 for perform and
                    // ScanQueue4 otherwise, while the queue lookups use ScanQueue1 or ScanQueue3.
                    int type = 3;
                    if (context.Request["type"] == "perform") {
                        type = 1;
                    }
                    // When the destination's service is reported down, serverdown is set and no
                    // database lookup runs.
                    if (!General.ServiceDown(context.Request["destination"])) {
                        inProgressServer = DB.ExecuteScalar("SELECT Scanserver FROM ScanQueue" + (type + 1).ToString(global::System.Globalization.CultureInfo.InvariantCulture) + " WITH (READUNCOMMITTED) WHERE Assetid=@assetid AND Scanserver=@scanserver", DB.NewDBParameter("@assetid", context.Request["assetid"]), DB.NewDBParameter("@scanserver", context.Request["destination"]));
                        // A matching row in the type+1 table means the scan is already running for
                        // this asset on this server, so no queue position is computed.
                        if (inProgressServer != null) {
                            inprogress = true;
                            return;
                        }
                        dt = DB.ExecuteDataset("SELECT Operatorid, IsActiveScan FROM ScanQueue" + type.ToString(global::System.Globalization.CultureInfo.InvariantCulture) + " WITH (READUNCOMMITTED) WHERE Assetid=@assetid AND Scanserver=@scanserver", DB.NewDBParameter("@assetid", context.Request["assetid"]), DB.NewDBParameter("@scanserver", context.Request["destination"]));
                        if (dt.Rows.Count > 0) {
                            string operatorid = dt.Rows[0]["Operatorid"].ToString();
                            string scantype = "NMAPWMI";
                            // IsActiveScan is cast directly to bool, so a DBNull in that column
                            // throws InvalidCastException.
                            if ((bool)dt.Rows[0]["IsActiveScan"]) {
                                scantype = "Active";
                            }
                            if (scantype == "NMAPWMI") {
                                // The position is the number of rows for the same operator with a
                                // smaller RecordID than this asset's row, so the first queued item
                                // yields 0.
                                queueCount = DB.ExecuteScalar("select COUNT(*) from scanqueue" + type.ToString(global::System.Globalization.CultureInfo.InvariantCulture) + " WITH (READUNCOMMITTED) WHERE Operatorid=@operatorid AND RecordID < (select RECordID from scanqueue" + type.ToString(global::System.Globalization.CultureInfo.InvariantCulture) + " WITH (READUNCOMMITTED) WHERE assetid=@assetid AND Scanserver=@scanserver)", DB.NewDBParameter("@operatorid", operatorid), DB.NewDBParameter("@assetid", context.Request["assetid"]), DB.NewDBParameter("@scanserver", context.Request["destination"]));
                            } else {
                                // For active scans the count covers every row of the queue table,
                                // regardless of operator or server.
                                queueCount = DB.ExecuteScalar("select COUNT(*) from scanqueue" + type.ToString(global::System.Globalization.CultureInfo.InvariantCulture), DB.NewDBParameter("@operatorid", operatorid), DB.NewDBParameter("@scanserver", context.Request["destination"]));
                            }
                            if (queueCount != null) {
                                placeinqueue = Convert.ToInt32(queueCount.ToString());
                                return;
                            }
                        }
                    } else {
                        serverdown = true;
                        return;
                    }
                }
            } else {
                GetServerstatus(context);
            }
        }
        /// <summary>
        /// Builds a Scanserverinfo from the first row of the active scan server procedure, two
        /// counts over scanqueuea and the asset names from the active asset scans procedure, then
        /// serializes it as JSON into the response. Rows[0] throws if the procedure returns no
        /// rows.
        /// </summary>
        private static void GetServerstatus(HttpContext context)
        {
            DataRow dr = DB.ExecuteDataset("exec dbo.spGetActiveScanserver", new object[0]).Rows[0];
            // Rows with LastUpdatedOn set count as being processed; the next query counts rows for
            // one fixed logged user name that have no session yet.
            int totalscanproc = (int)DB.ExecuteDataset("Select Count(*) from scanqueuea WITH (READUNCOMMITTED) where LastUpdatedOn IS NOT NULL", new object[0]).Rows[0][0];
            int totalscanqueue = (int)DB.ExecuteDataset("Select Count(u.Uniqueid) From ScanQueuea u WITH (READUNCOMMITTED)  WHERE u.LoggedUserName='RalvorixAPI' and u.Sessionid IS NULL", new object[0]).Rows[0][0];
            DataTable dtlastscans = DB.ExecuteDataset("exec dbo.spGetActiveAssetScans", new object[0]);
            LS.WS.Exclude.Scanserverinfo info = new LS.WS.Exclude.Scanserverinfo();
            info.Scanserver = (string)dr["ScanServer"];
            info.TotalScans = int.Parse(dr["TotalNrScans"].ToString());
            info.Isrunning = !General.ServiceDown(info.Scanserver);
            info.Totalscanproc = totalscanproc;
            info.Totalscanqueue = totalscanqueue;
            foreach (DataRow dr2 in dtlastscans.Rows) {
                info.lastscans.Add(dr2["AssetName"].ToString());
            }
            context.Response.Write(JSONHelper.ToJSON(info));
        }
    }
}
