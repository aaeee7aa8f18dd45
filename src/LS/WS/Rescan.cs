/*
 * Queues rescans and writes the outcome to the response as JSON, after first checking that the
 * current user holds the Rescan role. When both "ip" and "utype" are given, a single row is
 * inserted, unless General.ServiceDown reports the service down. When "report" is given instead,
 * the report's query is fetched, AssetID and IPAddress are added to its select list, and it is run
 * with the request's "@" parameters. Each row that has an IP address is then passed to
 * Rescan_MassInsert.
 */
using System;
using System.Data;
using System.Web;
using System.Collections.Generic;
using System.Linq;
using LS.WS.Exclude;

namespace LS.WS
{
    public static class Rescan
    {
        public static void Load(object sender, EventArgs e)
        {
            HttpContext context = HttpContext.Current;

            // The role check comes before any request value is read.
            User.Current().CheckRoleRedirect(WebRole.Rescan);

            JsReturnObject returnObj = new JsReturnObject();


            // The single '&' evaluates both tests, but the branch runs only when both values are
            // non-empty.
            if (!string.IsNullOrEmpty(context.Request["ip"]) & !string.IsNullOrEmpty(context.Request["utype"]))
            {
                int insertid;
                try
                {


                    if (General.ServiceDown(context.Request["service"]))
                    {
                        throw new Exception("Service is down or not responding.<br>Rescan can't be added to database.");
                    }

                    
                    insertid = 0;
                    DB.ExecuteInsert("Rescan_Insert", out insertid, DB.NewDBParameter("@servicename", context.Request["service"]), DB.NewDBParameter("@tclient", context.Request["utype"]), DB.NewDBParameter("@ip", context.Request["ip"]));
                    // The added row echoes the new id, ip, utype and service back to the client.
                    returnObj.AddedRows.Add(new[] { insertid.ToString(), context.Request["ip"], context.Request["utype"], context.Request["service"] });
                }
                catch (Exception Ex)
                {
                    returnObj.Emsg = Ex.Message;
                    returnObj.Error = true;
                }
            }
            else if (!string.IsNullOrEmpty(context.Request["report"]))
            {
                int utype = 0;

                // Only an rtype of "assets" gives 2, and any other value gives 1; this number is
                // concatenated straight into the command text below.
                utype = context.Request["rtype"] == "assets" ? 2 : 1;

                string query = string.Empty;
                DataTable dt = null;
                string reporttitle = string.Empty;

                if (General.IsReport(context.Request["report"]))
                {
                    query = DB.GetReportSQL(context.Request["report"], out reporttitle);
                }
                else
                {
                    query = DB.ExecuteDataset("Page_GetQuery", DB.NewDBParameter("@reportid", context.Request["report"])).Rows[0]["Query"].ToString();

                }

                // The text is inserted one character before the first "from", found without regard
                // to case; "SELECT Name from T" becomes "SELECT Name, AssetID, IPAddress from T".
                // A query with no "from" makes Insert throw, and nothing here catches it.
                query = query.Insert(query.IndexOf("from", StringComparison.InvariantCultureIgnoreCase) - 1, @", AssetID, IPAddress");

                // Query-string keys that start with "@" become parameters, with their values read
                // through Request.Params.
                List<IDbDataParameter> queryparams = HttpContext.Current.Request.QueryString.Cast<string>().Where(b => Strings.Left(b, 1) == "@").Select(b => DB.NewDBParameter(b, HttpContext.Current.Request.Params[b])).ToList();

                dt = DB.ExecuteDataset(query, queryparams.ToArray());



                int count = 0;


                foreach (DataRow row in dt.Rows)
                {
                    try
                    {
                        if (row["ipaddress"] != null && row["ipaddress"].ToString() != string.Empty)
                        {
                            DB.ExecuteNonQuery("Rescan_MassInsert @assetid," + utype + ",@ipaddress,0", DB.NewDBParameter("@assetid", row["AssetID"]), DB.NewDBParameter("@ipaddress", row["ipaddress"]));
                        }

                        // The count rises for every row that does not throw, including rows with
                        // an empty ipaddress, which are skipped without an insert.
                        count++;
                    }
                    catch (Exception) { }
                }
                returnObj.AddedRows.Add(new[] { count.ToString(), "host(s) successfully added to scan queue." });
            }

            // The JSON is written on every path, so a request with neither set of values gets an
            // empty result object.
            context.Response.Write(returnObj.GetJson());
        }
    }
}
