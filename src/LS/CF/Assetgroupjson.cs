/*
 * Serves the JSON behind the asset group membership grids, dispatching on the request's action.
 * LoadGrid lists assets in one group, and SelectGrid lists assets from the whole inventory. Both
 * apply the same substring filters, a fixed set of sort columns and in-memory paging before
 * writing a JsReturnObject. DeleteAdd and RemoveFromGrid add and remove asset ids in
 * LOOKUP_AssetGroups_Assets_Add_History, and Addassets reads that table back joined to the asset
 * details.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Net;
using System.Web;
using System.Web.UI.WebControls;
using LS.WS.Exclude;

namespace LS.CF
{
    public static class Assetgroupjson
    {
        public static void Load()
        {
            HttpContext ctx = HttpContext.Current;
            System.Web.UI.Page page = (System.Web.UI.Page)HttpContext.Current.Handler;

            // On postback only deleteadd is accepted; any other action, including a missing one,
            // throws.
            if (page.IsPostBack)
            {
                switch (ctx.Request["action"])
                {
                    case "deleteadd":
                        DeleteAdd();
                        break;
                    default:
                        throw new Exception("No action specified.");
                }
                return;
            }

            switch(ctx.Request["action"])
            {
                case "selectgrid":
                    SelectGrid();
                    break;
                case "load":
                    LoadGrid();
                    break;
                // A non-postback deleteadd is accepted but does nothing, because recording happens
                // only in the postback branch.
                case "deleteadd":
                    break;
                case "remove":
                    RemoveFromGrid();
                    break;
                default:
                    // An unknown or missing action throws instead of returning an empty result.
                    throw new Exception("No action specified.");
            }
        }

        private static void DeleteAdd()
        {
            HttpContext ctx = HttpContext.Current;
            System.Web.UI.Page page = (System.Web.UI.Page)HttpContext.Current.Handler;
            // The group id is parsed outside the loop, so a missing or bad AssetGroupID throws out
            // of the method before anything is recorded.
            int agid = int.Parse(ctx.Request["AssetGroupID"]);
            string[] assetids = ctx.Request["AssetIDs"].Split(',');

            foreach (string assetid in assetids)
            {
                try
                {
                    // The parse only checks that the id is numeric; the unparsed text is what gets
                    // bound. A non-numeric id or a failing insert is skipped silently, and the
                    // loop goes on with the next id.
                    int.Parse(assetid);
                    DB.ExecuteNonQuery(@"INSERT INTO LOOKUP_AssetGroups_Assets_Add_History VALUES(@assetid, @assetgroupID)",
                    DB.NewDBParameter("@assetid", assetid),
                    DB.NewDBParameter("@assetgroupID", agid));
                }
                catch
                {
                    
                }
            }
        }


        /// <summary>
        /// Returns one page of the assets in group AssetGroupID that match every filter. When Error
        /// is false, Emsg holds the total match count rather than an error message.
        /// </summary>
        private static void LoadGrid()
        {
            HttpContext ctx = HttpContext.Current;
            System.Web.UI.Page page = (System.Web.UI.Page)HttpContext.Current.Handler;
            JsReturnObject data = new JsReturnObject();

            try
            {
                int agid = int.Parse(ctx.Request["AssetGroupID"]);

                int rpp = int.Parse(ctx.Request["rpp"]);
                // Page size is capped at 5000, so a larger request is served 5000 rows.
                if (rpp > 5000) rpp = 5000;

                // Pages are 1-based: page 3 with rpp 50 gives skip 100, so rows 100 to 149 are
                // returned. Page 0 gives a negative skip, the row lookup throws, and the response
                // carries Error.
                int skip = (int.Parse(ctx.Request["page"]) - 1) * rpp;

                // Each filter is wrapped in % for a substring LIKE, and an absent filter becomes
                // %%. That pattern matches any non-null value but not NULL, so an asset with NULL
                // in any filtered column drops out even when no filter was given.
                string computername = "%" + ctx.Request["computername"] + "%";
                string domain = "%" + ctx.Request["domain"] + "%";
                string ip = "%" + ctx.Request["ip"] + "%";
                string macaddress = "%" + ctx.Request["macaddress"] + "%";
                string owner = "%" + ctx.Request["owner"] + "%";
                string type = "%" + ctx.Request["type"] + "%";
                string custom = "%" + ctx.Request["custom"] + "%";
                string scanranges = "%" + ctx.Request["scanranges"] + "%";


                string sql = @"SELECT DISTINCT Asset_Enumeration.AssetID, Asset_Enumeration.AssetName, Asset_Enumeration.Userdomain, Asset_Enumeration.IPAddress, Asset_Enumeration.MacAddress, Asset_Enumeration.UserName, Asset_Enumeration.Type, Asset_Enumeration.Custom, Asset_Enumeration.LastSeen, Asset_Enumeration.Description 
                                FROM Asset_Enumeration INNER JOIN dbo.AssetGroups_Assets ON Asset_Enumeration.AssetID = dbo.AssetGroups_Assets.AssetID
                                WHERE (Asset_Enumeration.AssetName LIKE @computername) 
                                AND (Asset_Enumeration.Userdomain LIKE @domain) 
                                AND (Asset_Enumeration.IPAddress LIKE @ip) 
                                AND (Asset_Enumeration.MacAddress LIKE @macaddress) 
                                AND (Asset_Enumeration.Username LIKE @owner) 
                                AND (Asset_Enumeration.Type LIKE @type) 
                                AND (Asset_Enumeration.Custom LIKE @custom)
                                AND (Asset_Enumeration.Last_IPRange LIKE @scanranges)
                                AND dbo.AssetGroups_Assets.AssetGroupID = @AssetGroupID";

                // The sort column is picked by number from a fixed list, so request text never
                // enters the SQL. A missing or unknown number sorts by AssetName.
                if (ctx.Request["Order[ColumnNum]"] != null)
                {
                    switch (ctx.Request["Order[ColumnNum]"])
                    {
                        case "1":
                            sql += " ORDER BY AssetName";
                            break;
                        case "2":
                            sql += " ORDER BY UserDomain";
                            break;
                        case "3":
                            sql += " ORDER BY IPAddress";
                            break;
                        case "4":
                            sql += " ORDER BY MacAddress";
                            break;
                        case "5":
                            sql += " ORDER BY UserName";
                            break;
                        case "6":
                            sql += " ORDER BY Type";
                            break;
                        case "7":
                            sql += " ORDER BY Custom";
                            break;
                        case "8":
                            sql += " ORDER BY LastSeen";
                            break;
                        default:
                            sql += " ORDER BY AssetName";
                            break;
                    }
                }
                else
                {
                    sql += " ORDER BY AssetName";
                }

                // Only the exact value desc sorts descending; anything else, or no value, sorts
                // ascending.
                if (ctx.Request["Order[Type]"] == "desc")
                {
                    sql += " DESC";
                }
                else
                {
                    sql += " ASC";
                }

                DataTable dt = DB.ExecuteDataset(sql,
                DB.NewDBParameter("@computername", computername),
                DB.NewDBParameter("@domain", domain),
                DB.NewDBParameter("@ip", ip),
                DB.NewDBParameter("@macaddress", macaddress),
                DB.NewDBParameter("@owner", owner),
                DB.NewDBParameter("@type", type),
                DB.NewDBParameter("@custom", custom),
                DB.NewDBParameter("@scanranges", scanranges),
                DB.NewDBParameter("@AssetGroupID", agid));
               
                // The full result is fetched and paged in memory, with maxr clamped to the row
                // count so a page past the end returns no rows. For example, 120 matches with skip
                // 100 and rpp 50 give maxr 120 and 20 rows.
                int maxr = skip + rpp;

                if (maxr > dt.Rows.Count) maxr = dt.Rows.Count;

                for (int i = skip; i < maxr; i++)
                {
                    DataRow row = dt.Rows[i];
                    // Cells go out in a fixed order: AssetID first and unencoded, then every other
                    // value HTML-encoded for display.
                    data.AddedRows.Add(new string[]
                                           {
                                               row["AssetID"].ToString(),
                                               ctx.Server.HtmlEncode(row["AssetName"].ToString()),
                                               ctx.Server.HtmlEncode(row["UserDomain"].ToString()),
                                               ctx.Server.HtmlEncode(row["IpAddress"].ToString()),
                                               ctx.Server.HtmlEncode(row["MacAddress"].ToString()),
                                               ctx.Server.HtmlEncode(row["UserName"].ToString()),
                                               ctx.Server.HtmlEncode(row["Type"].ToString()),
                                               ctx.Server.HtmlEncode(row["Custom"].ToString()),
                                               ctx.Server.HtmlEncode(row["LastSeen"].ToString()),
                                               ctx.Server.HtmlEncode(row["Description"].ToString())
                                           }
                    );
                }
                // This is the total number of matching assets before paging.
                data.Emsg = dt.Rows.Count.ToString();
            }
            catch (Exception ex)
            {
                data.Emsg = ex.Message;
                data.Error = true;
            }

            page.Response.Write(data.GetJson());
        }




        /// <summary>
        /// Deletes history rows by asset id alone, whatever group they were recorded under.
        /// Non-numeric ids and failed deletes are skipped, but a missing AssetIDs throws out of the
        /// method.
        /// </summary>
        private static void RemoveFromGrid()
        {
            HttpContext ctx = HttpContext.Current;
            System.Web.UI.Page page = (System.Web.UI.Page)HttpContext.Current.Handler;

            string[] assetids = ctx.Request["AssetIDs"].Split(',');

            foreach (string assetid in assetids)
            {
                try
                {
                    int.Parse(assetid);

                    DB.ExecuteNonQuery(@"DELETE FROM LOOKUP_AssetGroups_Assets_Add_History WHERE AssetID = @assetid",
                    DB.NewDBParameter("@assetid", assetid));
                }
                catch
                {
                    
                }
            }
        }



        /// <summary>
        /// Returns the details of every asset recorded in the history table, across all groups.
        /// DISTINCT reduces an asset recorded more than once to a single row.
        /// </summary>
        public static DataTable Addassets()
        {
            DataTable dt = DB.ExecuteDataset(@"
                SELECT DISTINCT Asset_Enumeration.AssetID, Asset_Enumeration.AssetName, Asset_Enumeration.Userdomain, Asset_Enumeration.IPAddress, Asset_Enumeration.MacAddress, Asset_Enumeration.UserName, Asset_Enumeration.Type, Asset_Enumeration.Custom, Asset_Enumeration.LastSeen, Asset_Enumeration.Description
                FROM     Asset_Enumeration INNER JOIN dbo.LOOKUP_AssetGroups_Assets_Add_History ON Asset_Enumeration.AssetID = dbo.LOOKUP_AssetGroups_Assets_Add_History.AssetID");

            return dt;
        }


        /// <summary>
        /// Uses the same filters, sorting, paging and output as LoadGrid, but over the whole asset
        /// inventory. The left outer join to the history table does not restrict the rows, and
        /// DISTINCT folds back the duplicates the join adds for assets recorded more than once.
        /// </summary>
        private static void SelectGrid()
        {
            HttpContext ctx = HttpContext.Current;
            System.Web.UI.Page page = (System.Web.UI.Page)HttpContext.Current.Handler;
            JsReturnObject data = new JsReturnObject();

            try
            {
                // AssetGroupID must still parse as an integer, or the request fails with Error.
                int agid = int.Parse(ctx.Request["AssetGroupID"]);

                int rpp = int.Parse(ctx.Request["rpp"]);
                if (rpp > 5000) rpp = 5000;

                int skip = (int.Parse(ctx.Request["page"]) - 1) * rpp;

                string computername = "%" + ctx.Request["computername"] + "%";
                string domain = "%" + ctx.Request["domain"] + "%";
                string ip = "%" + ctx.Request["ip"] + "%";
                string macaddress = "%" + ctx.Request["macaddress"] + "%";
                string owner = "%" + ctx.Request["owner"] + "%";
                string type = "%" + ctx.Request["type"] + "%";
                string custom = "%" + ctx.Request["custom"] + "%";
                string scanranges = "%" + ctx.Request["scanranges"] + "%";

                string sql = @"SELECT DISTINCT Asset_Enumeration.AssetID, Asset_Enumeration.AssetName, Asset_Enumeration.Userdomain, Asset_Enumeration.IPAddress, Asset_Enumeration.MacAddress, Asset_Enumeration.UserName, Asset_Enumeration.Type, Asset_Enumeration.Custom, Asset_Enumeration.LastSeen, Asset_Enumeration.Description 
                                FROM     Asset_Enumeration LEFT OUTER JOIN dbo.LOOKUP_AssetGroups_Assets_Add_History ON Asset_Enumeration.AssetID = dbo.LOOKUP_AssetGroups_Assets_Add_History.AssetID
                                WHERE (Asset_Enumeration.AssetName LIKE @computername) 
                                AND (Asset_Enumeration.Userdomain LIKE @domain) 
                                AND (Asset_Enumeration.IPAddress LIKE @ip) 
                                AND (Asset_Enumeration.MacAddress LIKE @macaddress) 
                                AND (Asset_Enumeration.Username LIKE @owner) 
                                AND (Asset_Enumeration.Type LIKE @type) 
                                AND (Asset_Enumeration.Custom LIKE @custom)
                                AND (Asset_Enumeration.Last_IPRange LIKE @scanranges)";

                if (ctx.Request["Order[ColumnNum]"] != null)
                {
                    switch (ctx.Request["Order[ColumnNum]"])
                    {
                        case "1":
                            sql += " ORDER BY AssetName";
                            break;
                        case "2":
                            sql += " ORDER BY UserDomain";
                            break;
                        case "3":
                            sql += " ORDER BY IPAddress";
                            break;
                        case "4":
                            sql += " ORDER BY MacAddress";
                            break;
                        case "5":
                            sql += " ORDER BY UserName";
                            break;
                        case "6":
                            sql += " ORDER BY Type";
                            break;
                        case "7":
                            sql += " ORDER BY Custom";
                            break;
                        case "8":
                            sql += " ORDER BY LastSeen";
                            break;
                        default:
                            sql += " ORDER BY AssetName";
                            break;
                    }
                }
                else
                {
                    sql += " ORDER BY AssetName";
                }

                if (ctx.Request["Order[Type]"] == "desc")
                {
                    sql += " DESC";
                }
                else
                {
                    sql += " ASC";
                }

                DataTable dt = DB.ExecuteDataset(sql,
                DB.NewDBParameter("@computername", computername),
                DB.NewDBParameter("@domain", domain),
                DB.NewDBParameter("@ip", ip),
                DB.NewDBParameter("@macaddress", macaddress),
                DB.NewDBParameter("@owner", owner),
                DB.NewDBParameter("@type", type),
                DB.NewDBParameter("@custom", custom),
                DB.NewDBParameter("@scanranges", scanranges),
                DB.NewDBParameter("@AssetGroupID", agid));

                // Same in-memory paging as LoadGrid: skip and rpp select the slice, which is
                // clamped to the result size.
                int maxr = skip + rpp;

                if (maxr > dt.Rows.Count) maxr = dt.Rows.Count;

                for (int i = skip; i < maxr; i++)
                {
                    DataRow row = dt.Rows[i];
                    data.AddedRows.Add(new string[]
                                           {
                                               row["AssetID"].ToString(),
                                               ctx.Server.HtmlEncode(row["AssetName"].ToString()),
                                               ctx.Server.HtmlEncode(row["UserDomain"].ToString()),
                                               ctx.Server.HtmlEncode(row["IpAddress"].ToString()),
                                               ctx.Server.HtmlEncode(row["MacAddress"].ToString()),
                                               ctx.Server.HtmlEncode(row["UserName"].ToString()),
                                               ctx.Server.HtmlEncode(row["Type"].ToString()),
                                               ctx.Server.HtmlEncode(row["Custom"].ToString()),
                                               ctx.Server.HtmlEncode(row["LastSeen"].ToString()),
                                               ctx.Server.HtmlEncode(row["Description"].ToString())
                                           }
                    );
                }

                // This is the total number of matching assets before paging.
                data.Emsg = dt.Rows.Count.ToString();
            }
            catch (Exception ex)
            {
                data.Emsg = ex.Message;
                data.Error = true;
            }

            page.Response.Write(data.GetJson());
        }
    }
}
