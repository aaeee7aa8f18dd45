/*
 * Prepares the report editor page. After the EditReports role check and a redirect for the
 * freeware edition, it loads the report's SQL and title, either through DB.GetReportSQL or from
 * the AdHoc table. It then reads the last-saved time and user from the adhoc row and builds a back
 * link that carries over selected query-string values.
 */
using System;
using System.Web;
using System.Data;
using System.Web.UI;
using System.Data.SqlClient;

namespace LS.WS
{
    public static class EditReport
    {
        #region "Handlers"
        public static void Load(object sender, EventArgs e, ref string reporttitle, ref string lastsaved, ref string lastsavedby, out string prevlink, ref bool showTitle, ref string SQL)
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext current = HttpContext.Current;
            User.Current().CheckRoleRedirect(WebRole.EditReports);

            if (User.Current().License.Edition == LicenseType.Freeware)
                current.Response.Redirect("ReportSetup.aspx");

            // Without a ReportID only prevlink is set; every ref value keeps what the caller
            // passed.
            if (current.Request["ReportID"] == null)
            {
                prevlink = "ReportSetup.aspx";
                return;
            }

            if (General.IsReport(current.Request["ReportID"]))
            {
                SQL = DB.GetReportSQL(current.Request["ReportID"], out reporttitle);
            }
            else
            {
                // Rows[0] throws when no AdHoc row has this ID.
                SQL = DB.ExecuteDataset("SELECT SQLcode FROM AdHoc WHERE ID = @adid",
                    DB.NewDBParameter("@adid", current.Request["ReportID"])).Rows[0]["SQLcode"].ToString();
                reporttitle = current.Request["ReportTitle"];
            }

            DataTable dtr = DB.ExecuteDataset("SELECT * FROM adhoc WHERE ID = @adid", DB.NewDBParameter("@adid", current.Request["ReportID"]));
            // Any failure here, including a missing row or an empty lastchanged, shows n/a.
            try
            {
                DateTime changeddate = DateTime.Parse(dtr.Rows[0]["lastchanged"].ToString());
                lastsaved = changeddate.ToString(User.Current().DateFormat + " HH:mm:ss");
            }
            catch (Exception) { lastsaved = "n/a"; }

            try
            {
                lastsavedby = dtr.Rows[0]["lastchangedby"].ToString();
            }
            catch (Exception) { }

            if (lastsavedby == string.Empty)
                lastsavedby = "n/a";

            prevlink = General.PathPrefix() + "adset.aspx?id=" + current.Request["ReportID"];

            // Only keys that pass the _ or LSx prefix test are copied, with their values
            // URL-encoded, so _f with value "a b" is appended as &_f=a+b.
            foreach (string i in current.Request.QueryString.Keys)
            {
                if (Strings.Left(i, 1) == "_" || Strings.Left(i, 3) == "LSx") prevlink += "&" + i + "=" + HttpUtility.UrlEncode(current.Request.QueryString[i]);
            }

            try
            {
                string prfx = current.Request["ReportID"];
                // Characters 5 to 7 of the id must read adp, in any case, for the title to stay
                // shown; an id shorter than eight characters throws, is caught, and leaves
                // showTitle as passed.
                if (prfx.Substring(5, 3).ToLower() != "adp") showTitle = false;
            }
            catch (Exception) { }
        }
        #endregion
    }
}
