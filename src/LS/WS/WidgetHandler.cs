/*
 * Holds the AJAX handlers for the dashboard. Each one reads its values from the query string and
 * uses the current user's PageID, formatted with the invariant culture, to tie the change to that
 * user. Most handlers write a short plain-text reply that the client reads: a tab value, a new id,
 * a pipe-separated widget record, or a marker such as "ERR", "ERRDELETE" or "NoWidgetFound".
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;
using System.Data;
using System.Web;

namespace LS.WS
{
    /// <summary>
    /// The AJAX handler for dashboard tabs and widgets.
    /// </summary>
    public static class WidgetHandler
    {
        /// <summary>
        /// Deletes the tabs.
        /// </summary>
        /// <param name="context">The context.</param>
        public static void DeleteTabs(HttpContext context)
        {
            string ajaxdashboard_tab_id = context.Request.QueryString["tab_value"];
            // The invariant culture keeps the id free of culture-specific digit grouping.
            string userid = User.Current().PageID.ToString(CultureInfo.InvariantCulture);
            DB.ExecuteNonQuery("Tabs_Delete_tabdata", DB.NewDBParameter("@tab_value", ajaxdashboard_tab_id), DB.NewDBParameter("@UserId", userid));

            DataTable dsw = DB.ExecuteDataset("Tabs_GetUsertabsList", DB.NewDBParameter("@UserId", userid));
            if(dsw.Rows.Count > 0)
            {
                // Equals(0) compares against a boxed int, so it is true only when the value is an
                // Int32 zero. When the list has no rows at all, nothing is written.
                if(dsw.Rows[0][0].Equals(0))
                {
                    context.Response.Write("ERR");
                }
                else
                {
                    // Otherwise the reply is the first remaining tab's value.
                    context.Response.Write(dsw.Rows[0]["tab_value"].ToString());
                }
            }
        }

        /// <summary>
        /// Adds the tabs.
        /// </summary>
        /// <param name="context">The context.</param>
        public static void AddTabs(HttpContext context)
        {
            string userid = User.Current().PageID.ToString(CultureInfo.InvariantCulture);
            string tabstring = context.Request.QueryString["the_tab_string"];
            int newTabId = 0;
            // The reply is the id handed back through the out parameter, and it stays 0 if that
            // call does not set it.
            DB.ExecuteInsert("Tabs_Insert_tabdata", out newTabId, DB.NewDBParameter("@dataAr_Tab", tabstring), DB.NewDBParameter("@UserId", userid));

            context.Response.Write(newTabId.ToString(CultureInfo.InvariantCulture));
        }      

        /// <summary>
        /// Deletes the widgets.
        /// </summary>
        /// <param name="context">The context.</param>
        public static void DeleteWidgets(HttpContext context)
        {
            string theWidget = context.Request.QueryString["widget_id"];
            string userid = User.Current().PageID.ToString(CultureInfo.InvariantCulture);
            // Passing the user id alongside the widget id ties the delete to that user.
            DB.ExecuteNonQuery("Tabs_Delete_widget_id", DB.NewDBParameter("@ajaxdashboard_widget_pageview_id", theWidget), DB.NewDBParameter("@UserId", userid));
        }

        /// <summary>
        /// Saves the template.
        /// </summary>
        /// <param name="context">The context.</param>
        public static void SaveTemplate(HttpContext context)
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder sb2 = new StringBuilder();
            StringBuilder sb3 = new StringBuilder();

            string currentTab = context.Request.QueryString["ajaxdb_tab"];
            string template = context.Request.QueryString["template"];
            string userid = User.Current().PageID.ToString(CultureInfo.InvariantCulture);


            // Only template "1" moves widgets: widget 3 goes to column 2, and widgets 7 and 8 go
            // to column 3. Both updates are limited to tabs the user owns. A missing template
            // makes Equals throw on null.
            if (template.Equals("1"))
            {
                sb2.Append("UPDATE Ajaxdashboard_column SET ajaxdashboard_widget_columnnr = 2 WHERE ajaxdashboard_tab_id = @ajaxdashboard_tab_id AND ajaxdashboard_widget_id = 3 AND ajaxdashboard_tab_id IN (SELECT ajaxdashboard_tab_id FROM Ajaxdashboard_tab WHERE UserId = @UserId)");
                DB.ExecuteNonQuery(sb2.ToString(), DB.NewDBParameter("@ajaxdashboard_tab_id", currentTab), DB.NewDBParameter("@UserId", userid));

                sb3.Append("UPDATE Ajaxdashboard_column SET ajaxdashboard_widget_columnnr = 3 WHERE ajaxdashboard_tab_id = @ajaxdashboard_tab_id AND (ajaxdashboard_widget_id = 7 OR ajaxdashboard_widget_id = 8) AND ajaxdashboard_tab_id IN (SELECT ajaxdashboard_tab_id FROM Ajaxdashboard_tab WHERE UserId = @UserId)");
                DB.ExecuteNonQuery(sb3.ToString(), DB.NewDBParameter("@ajaxdashboard_tab_id", currentTab), DB.NewDBParameter("@UserId", userid));
            }

            // The tab's column setting is updated after the widget moves, and only on a tab whose
            // UserId matches.
            sb.Append("UPDATE Ajaxdashboard_tab SET ajaxdashboard_widget_columnnr = @ajaxdashboard_widget_columnnr WHERE ajaxdashboard_tab_id = @ajaxdashboard_tab_id AND UserId = @UserId");
            DB.ExecuteNonQuery(sb.ToString(), DB.NewDBParameter("@ajaxdashboard_widget_columnnr", template), DB.NewDBParameter("@ajaxdashboard_tab_id", currentTab), DB.NewDBParameter("@UserId", userid));
        }

        /// <summary>
        /// Sorts the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        public static void Sort(HttpContext context)
        {
            StringBuilder sb = new StringBuilder();
            string idNumber = context.Request.QueryString["widget_id"];
            string columnNumber = context.Request.QueryString["columnnr"];
            string loadPos = context.Request.QueryString["loadpos"];
            string userid = User.Current().PageID.ToString(CultureInfo.InvariantCulture);

            // The IN subquery makes the update touch the widget only when its tab belongs to the
            // current user; otherwise no row changes.
            sb.Append("UPDATE Ajaxdashboard_column SET ajaxdashboard_widget_columnnr = @ajaxdashboard_widget_columnnr, ajaxdashboard_widget_loadpos = @ajaxdashboard_widget_loadpos WHERE ajaxdashboard_column_id = @ajaxdashboard_column_id AND ajaxdashboard_tab_id IN (SELECT ajaxdashboard_tab_id FROM Ajaxdashboard_tab WHERE UserId = @UserId)");

            DB.ExecuteNonQuery(sb.ToString(), DB.NewDBParameter("@ajaxdashboard_widget_columnnr", columnNumber), DB.NewDBParameter("@ajaxdashboard_widget_loadpos", loadPos), DB.NewDBParameter("@ajaxdashboard_column_id", idNumber), DB.NewDBParameter("@UserId", userid));
        }

        /// <summary>
        /// Gets the widgets.
        /// </summary>
        /// <param name="context">The context.</param>
        public static void GetWidgets(HttpContext context)
        {
            string widgetId = context.Request.QueryString["widget_id"];
            string tabId = context.Request.QueryString["ajaxdb_tab"];
            string loadpos = context.Request.QueryString["loadpos"];

            // The "widget_id" value is used here to look up the widget, and it is passed again
            // below as the widget id of the new tab entry.
            DataTable dt = DB.ExecuteDataset("Tabs_GetWidgets",DB.NewDBParameter("@ajaxdashboard_pageview_id",widgetId));

            if (dt.Rows.Count > 0)
            {
                // The page path is checked on disk before anything is inserted, so a widget whose
                // control file is missing adds no row.
                string controlPath = General.PathPrefix() + Strings.StripLeftSlash(dt.Rows[0]["page"].ToString());
                if (File.Exists(context.Server.MapPath(controlPath)))
                {
                    int newWidget = 0;
                    DB.ExecuteInsert("Tabs_Insert_tabdata_u", out newWidget, DB.NewDBParameter("@tabid", tabId), DB.NewDBParameter("@ajaxdashboard_widget_id", widgetId), DB.NewDBParameter("@ajaxdashboard_widget_loadpos", loadpos));

                    // The reply is "newId|name|thumbPath|header|pagePath", with the header
                    // lower-cased and both paths given the PathPrefix.
                    context.Response.Write(newWidget.ToString(CultureInfo.InvariantCulture) + "|" + dt.Rows[0]["name"] + "|" + General.PathPrefix() + Strings.StripLeftSlash(dt.Rows[0]["thumb"].ToString()) + "|" + dt.Rows[0]["header"].ToString().ToLower() + "|" + General.PathPrefix() + Strings.StripLeftSlash(dt.Rows[0]["page"].ToString()));
                }
                else
                {
                    // This marker means the widget record exists but its control file does not.
                    context.Response.Write("ERRDELETE");
                }

            }
            else
            {
                // This marker means the lookup returned no rows for the given widget id.
                context.Response.Write("NoWidgetFound");
            }
        }
    }
}
