/*
 * Builds the data and page state for a report view from the request's "id" value, handing
 * everything back through out and ref parameters. The id "trends" and the id "changelog" each take
 * a fixed path. Any other non-empty id is run either through DB.ExecuteReport or DB.ExecuteObject,
 * depending on General.IsReport, and its "@"-prefixed query-string items are packed into dbParams.
 * Whatever table results is then counted and passed to DB.UpdateReportTotal. Some columns are
 * renamed or moved, and flags are set that tell the caller whether asset ids and a "thestate"
 * column are present.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;


namespace LS.WS
{
    public static class Reportaspx
    {
        public static void Load(object sender, EventArgs e, out  int count, ref string dbParams, ref DataTable dschanges, ref DataTable dsreportinfo, ref string errormessage, ref bool hasassetid, ref bool hasthestate, ref bool readonlyrep, out string reportname, out DataTable result, ref string strpage, out string title, out string url)
        {
            HttpContext context = HttpContext.Current;
            count = 0;
            result = null;
            title = context.Request["reportname"];
            url = context.Request.ServerVariables["PATH_INFO"];


            // Only letters, digits, apostrophe, '@', '.', '_' and '-' survive; for example "Rep
            // 1;x" becomes "Rep1x", and a missing id becomes an empty string.
            reportname = Regex.Replace(context.Request["id"] ?? string.Empty, @"[^'@._a-zA-Z0-9\-]", string.Empty);


            // These checks use the raw id, not the filtered reportname, so only an exact,
            // case-sensitive match selects these branches.
            if (context.Request["id"] == "trends")
            {
                result = DB.ExecuteDataset("getTrendsData");
                title = "Trends";
                readonlyrep = true;
                
            }
            else if (context.Request["id"] == "changelog")
            {
                dschanges = DB.ExecuteDataset("change_overview");
                if (context.Request["changetype"] == null)
                {
                    strpage = "AssetChange";
                }
                else
                {
                    strpage = context.Request["changetype"];
                }
                // The filtered value is part of the object name passed below and also goes into
                // the title and url, so a changetype of "Asset Change" becomes "AssetChange"
                // before the "GetChangeLog_" prefix is added.
                strpage = Regex.Replace(strpage, @"[^'@._a-zA-Z0-9\-]", string.Empty);
                result = DB.ExecuteObject("GetChangeLog_" + strpage);
                title = "Change log for '" + strpage + "' report";
                readonlyrep = true;
                // The url keeps the chosen changetype so the same change-log view can be requested
                // again.
                url = "Report.aspx?id=changelog&changetype=" + strpage + "&title=" + title;
            }

            else if (!string.IsNullOrEmpty(context.Request["id"]))
            {
                if (General.IsReport(context.Request["id"]))
                {
                    result = DB.ExecuteReport(context.Request["id"], out errormessage);
                    try
                    {
                        // If this lookup throws or returns no rows, the title falls back to the
                        // "reportname" request value.
                        dsreportinfo = DB.ExecuteObject("Page_GetReport", DB.NewDBParameter("@reportid", context.Request["id"]));
                        if (dsreportinfo.Rows.Count > 0)
                        {
                            title = dsreportinfo.Rows[0]["Name"].ToString();
                        }
                        else
                        {
                            title = context.Request["reportname"];
                        }
                    }
                    catch
                    {
                        title = context.Request["reportname"];
                    }

                }
                else
                {
                    result = DB.ExecuteObject(context.Request["id"], out errormessage);
                    title = context.Request["reportname"];
                    readonlyrep = true;
                }
                // Each "@" key becomes "key/value\" with the value URL-encoded and appended to
                // whatever dbParams already holds; for example "?id=r&@site=A B" adds
                // "@site/A+B\".
                foreach (string key in context.Request.QueryString.AllKeys)
                {
                    try
                    {
                        // A null key (a query item with no '=') or an empty key makes this line
                        // throw, and the empty catch simply skips that key.
                        if (key.Substring(0, 1) == "@")
                        {
                            dbParams = dbParams + key + "/" + HttpUtility.UrlEncode(context.Request.QueryString[key]) + @"\";
                        }
                    }
                    catch
                    { }
                }

                // Each pair above ends in a backslash, so the call is given the length minus one.
                if(dbParams.Length != 0)
                    dbParams = Strings.Mid(dbParams, 0, dbParams.Length - 1);
                
            }

            // result stays null when the id is empty, and then count stays 0 and no flags change.
            if (result != null)
            {
                count = result.Rows.Count;   
                // The raw id is passed here on every path, including "trends" and "changelog".
                DB.UpdateReportTotal(context.Request["id"], result.Rows.Count);


                // If the table already has a column with the new name, the rename throws and the
                // empty catch leaves the old name in place.
                if (result.DefaultView.Table.Columns["OS"] != null)
                {
                    try
                    {
                        result.DefaultView.Table.Columns["OS"].ColumnName = "OperatingSystem";
                    }
                    catch { }

                }

                if (result.DefaultView.Table.Columns["OSArchitecture"] != null)
                {
                    try
                    {
                        result.DefaultView.Table.Columns["OSArchitecture"].ColumnName = "Architecture";

                    }
                    catch { }

                }

                if (result.DefaultView.Table.Columns["IPAddress"] != null)
                {
                    // Moving IPAddress to position 0 makes it the first column.
                    result.Columns["IPAddress"].SetOrdinal(0);
                }

                try
                {

                    // This throws when the table has no rows or no "assetid" column, so an empty
                    // table gives hasassetid false even if the column exists.
                    string assetid = result.Rows[0]["assetid"].ToString();
                    hasassetid = true;
                }

                catch
                {
                    hasassetid = false;
                }

                if (result.Columns.Contains("thestate"))
                {
                    hasthestate = true;
                }


            }
        }
    }
}
