/*
 * Runs widget-management actions chosen by the request's "act" value. A first page load can update
 * a widget, duplicate or reset dashboard widget settings, clear the settings for one category, or
 * list icons. An ajax postback with "new" creates a custom widget. Each action reads its inputs
 * from the current request and runs parameterised SQL through DB. newWidget and update write a
 * JsReturnObject as JSON straight to the response, on both success and error. The icons list
 * passed by reference is filled with file names from the ~/icons folder.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using LS.WS.Exclude;


namespace LS.CF
{
    /// <summary>
    /// Load contents of Cfwidgetmanager and own created content
    /// </summary>
    public static class WidgetActions
    {
        /// <summary>
        /// Method called when the page is loaded
        /// </summary>
        public static void Load(ref List<string> icons)
        {

            Page pg = (Page)HttpContext.Current.Handler;
            HttpContext ctx = System.Web.HttpContext.Current;

            // A first load dispatches on "act". A postback is only acted on when "act" is "new",
            // so "new" lists icons on the first load and creates the widget on the later ajax
            // postback.
            if (!pg.IsPostBack)
            {
                switch (ctx.Request["act"])
                {
                    case "update":
                        update();
                        break;
                    case "duplicate":
                        duplicate();
                        break;
                    case "reset":
                        reset();
                        break;
                    case "settingUpdate":
                        settingUpdate();
                        break;
                    case "new":
                        // loadIcons appends to the caller's list and does not clear it first.
                        loadIcons(ref icons);
                        break;
                    default:
                        break;
                }
            }
            else//Used for ajax postbacks
            {
                if (ctx.Request["act"] == "new")
                    newWidget(ref icons);
            }
        }

        private static void reset()
        {
            Page pg = (Page)HttpContext.Current.Handler;
            HttpContext ctx = System.Web.HttpContext.Current;
            // int.Parse throws on a missing or non-numeric softwareId, and reset has no catch, so
            // the exception leaves this method.
            int software_id = int.Parse(ctx.Request["softwareId"]);

            string strSQL = "DELETE FROM dashboard_widgetsettings" +
                            " WHERE softwareID = @softwareid";

            DB.ExecuteNonQuery(strSQL, DB.NewDBParameter("@softwareid", software_id));
        }

        private static void duplicate()
        {
            System.Web.UI.Page pg = (System.Web.UI.Page)System.Web.HttpContext.Current.Handler;
            HttpContext ctx = System.Web.HttpContext.Current;
            int user_id = int.Parse(ctx.Request["usid"]);
            int softwareid = int.Parse(ctx.Request["softwareId"]);
            string strSQL = "";
            // Inserts one settings row for each pairing of a cfwidget_settings row of this
            // software, whose widget belongs to the user, with each dashboard_datamodel row for
            // that widget. A widget with three data models gives three rows.
            strSQL = "INSERT INTO dashboard_widgetsettings ( widgetid, softwareid, datamodelID ) " +
                "SELECT ws.widgetId, ws.softwareID, d.id " +
                "FROM cfwidget w" +
                " INNER JOIN cfwidget_settings ws ON ws.widgetId = w.id" +
                " INNER JOIN dashboard_datamodel d ON d.widgetid = ws.widgetId" +
                " WHERE ws.softwareId = @softwareID" +
                " AND w.userId = @userid";
            DB.ExecuteNonQuery(strSQL, DB.NewDBParameter("@softwareID", softwareid), DB.NewDBParameter("@userid", user_id));
        }

        static void settingUpdate()
        {
            Page pg = (Page)HttpContext.Current.Handler;
            HttpContext ctx = System.Web.HttpContext.Current;
            int software_id = int.Parse(ctx.Request["softwareId"]);
            String category = ctx.Request["category"];

            string strSQL = "DELETE FROM dashboard_widgetsettings" +
                            " WHERE softwareID = @softwareid" +
                            " AND widgetid IN (";

            // Only the settings of widgets whose type is "cf_" plus the requested category are
            // deleted. For category "x", the type matched is "cf_x".
            strSQL += "SELECT w.id" +
                        " FROM cfwidget w" +
                        " WHERE w.type = @category)";

            DB.ExecuteNonQuery(strSQL, 
                DB.NewDBParameter("@softwareid", software_id),
                DB.NewDBParameter("@category", "cf_" + category));
        }

        private static void loadIcons(ref List<string> icons)
        {
            Page pg = (Page)HttpContext.Current.Handler;
            HttpContext ctx = System.Web.HttpContext.Current;
            var icons_folder = new DirectoryInfo(ctx.Server.MapPath("~/icons"));
            FileInfo[] iconsInfo = icons_folder.GetFiles();
            // Every file in the folder is listed except Thumbs.db, in the order GetFiles returns
            // them.
            foreach (FileInfo iconInfo in iconsInfo)
                if (iconInfo.Name != "Thumbs.db")
                    icons.Add(iconInfo.Name);
        }

        static void newWidget(ref List<string> icons)
        {
            Page pg = (Page)HttpContext.Current.Handler;
            HttpContext ctx = System.Web.HttpContext.Current;
            JsReturnObject ro = new JsReturnObject();
            try
            {
                string title = ctx.Request["title"];
                string category = ctx.Request["category"];
                string content = ctx.Request["content"];

                int widget_id = 0;
                // Any scalar that is not an int, including null, counts as 0. A maximum of 1042
                // gives the new id 1043. An empty result gives 1, which is then raised to 1000.
                widget_id = DB.ExecuteScalar("SELECT MAX(id) FROM cfwidget", new object[0]) as int? ?? 0;
                widget_id++;
                if (widget_id < 1000)
                    widget_id = 1000;

                //Create widget
                string strSQL = "insert into cfwidget (id, title, content, type, modDate) values (@id, @softwareid, @category, @type, getdate())";
                // The title column gets title, content gets "custom_" plus content, and type gets
                // "cf_" plus category.
                DB.ExecuteNonQuery(strSQL, DB.NewDBParameter("@id", widget_id), DB.NewDBParameter("@softwareid", title), DB.NewDBParameter("@category", "custom_" + content), DB.NewDBParameter("@type", "cf_" + category));

                loadIcons(ref icons);

                string iconSelect = "<select class=\"iconSelect\">";
                foreach (string icon in icons)
                {
                    string selected = string.Empty;
                    // The category value is compared with icon file names. The matching option is
                    // preselected, and the same value names the image file below.
                    if (icon == category)
                        selected = " selected=\"selected\"";
                    iconSelect = iconSelect + "<option value=\"" + icon + "\"" + selected + ">" + icon + "</option>";
                }
                iconSelect += "</select>";

                string image = "<img src=\"" + General.PathPrefix() + "icons/" + HttpUtility.HtmlAttributeEncode(category) + "\" />";
                // The client reads this row by position: image, "custom", title, content, icon
                // select, new id.
                ro.AddedRows.Add(new String[] { image, "custom", title, content, iconSelect, widget_id.ToString() });
            }
            catch (Exception ex)
            {
                ro.Error = true;
                ro.Emsg = ex.Message;
                // On failure the request's "element" value is sent back so the client can tell
                // which item failed.
                ro.AddedRows.Add(new String[] { ctx.Request["element"] });
            }

            // The JSON is written in both cases, so the ajax caller always gets a response body.
            pg.Response.Write(ro.GetJson());
        }

        private static void update()
        {
            Page pg = (Page)HttpContext.Current.Handler;
            HttpContext ctx = System.Web.HttpContext.Current;
            JsReturnObject ro = new JsReturnObject();
            try
            {
                // If elementId is absent, widgetId is used for the stored content and also for the
                // title.
                string element = ctx.Request["elementId"] ?? ctx.Request["widgetId"];
                string title = ctx.Request["title"] ?? ctx.Request["widgetId"];
                // A missing or non-numeric softwareId throws here, and the catch reports it as an
                // error before any update runs.
                int software_id = int.Parse(ctx.Request["softwareId"]);
                string strSQL = "update cfwidget set content=@category, title=@type where id=@id";
                DB.ExecuteNonQuery(strSQL, DB.NewDBParameter("@id", ctx.Request["widgetId"]),
                    DB.NewDBParameter("@category", "custom_" + element), DB.NewDBParameter("@type", title));
                ro.AddedRows.Add(new String[] { ctx.Request["widgetId"] });
            }
            catch (Exception ex)
            {
                ro.Error = true;
                ro.Emsg = ex.Message;
                ro.AddedRows.Add(new String[] { ctx.Request["element"] });
            }

            pg.Response.Write(ro.GetJson());
        }
    }
}
