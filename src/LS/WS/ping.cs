/*
 * Answers a ping request with a JSON Status of 1 when the asset given by the ip parameter replies
 * to an ICMP echo within 4000 ms. In every other case, including when no ip is given, Status is 0.
 */
using System;
using System.Web;

namespace LS.WS
{
    public static class Ping
    {
        public static void Load(object sender, EventArgs e)
        {
            HttpContext context = HttpContext.Current;
            context.Response.Clear();
            context.Response.ContentType = "application/json";
            LS.WS.Exclude.JsonPing pingStatus = new LS.WS.Exclude.JsonPing();
            System.Data.DataTable tblData = null;
            pingStatus.Status = 0;
            string strIPadres = string.Empty;
            if (context.Request["ip"] != null) {
                System.Net.NetworkInformation.Ping pingSender = new System.Net.NetworkInformation.Ping();
                // The ip value is used as the asset id in this lookup, and the host to ping is
                // chosen from the returned row.
                tblData = DB.ExecuteDataset("select assetname,ipaddress,isnull(lastipaddress,'') as lastip,assettype from assets WITH (READUNCOMMITTED) WHERE assetid = @id ", DB.NewDBParameter("@id", context.Request["ip"]));
                if (tblData.Rows.Count > 0) {
                    // Non-domain assets are pinged by AssetName. Domain assets use the last known
                    // IP, then the stored IpAddress, and get an empty host when both are blank.
                    if (tblData.Rows[0]["AssetType"].ToString() != "Domain") {
                        strIPadres = tblData.Rows[0]["AssetName"].ToString();
                    } else if (tblData.Rows[0]["lastip"].ToString() != string.Empty) {
                        strIPadres = tblData.Rows[0]["lastip"].ToString();
                    } else if (tblData.Rows[0]["IpAddress"].ToString() != string.Empty) {
                        strIPadres = tblData.Rows[0]["IpAddress"].ToString();
                    }
                }
                // Any exception from Send, such as one for an empty or unresolvable host, is
                // reported as unreachable.
                try {
                    System.Net.NetworkInformation.PingReply pingReply = pingSender.Send(strIPadres, 4000);
                    if (pingReply.Status.ToString() == "Success") {
                        pingStatus.Status = 1;
                    } else {
                        pingStatus.Status = 0;
                    }
                } catch {
                    pingStatus.Status = 0;
                }
                pingSender.Dispose();
            }
            tblData = null;
            context.Response.Write(JSONHelper.ToJSON(pingStatus));
            // Response.End stops further page processing once the JSON is written.
            context.Response.End();
        }
    }
}
