/*
 * Handles the user settings page. On postback it turns the chosen date-format option into a .NET
 * format string and stores it on the current user object, in the database and in the session. On a
 * normal request it instead looks at "__requesttype__" to either rearrange a dashboard tab's
 * widgets into a new column layout or set a long-lived cookie. The date format and display name
 * are returned in either case.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;


namespace LS.WS
{
    public static class Usersettings
    {
        public static void Load(object sender, EventArgs e, out string dateformat, out string webusername)
        {
            Page thisPage = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;


            WebUser objWebUser = User.Current();

            dateformat = objWebUser.DateFormat;

            webusername = objWebUser.Displayname;

            if (thisPage.IsPostBack)
            {
                // Each option maps to one fixed pattern: "european" puts the day first, "us" puts
                // the month first, and "iso" puts the year first.
                switch (context.Request["dateformat"])
                {
                    case "european":
                        dateformat = "dd/MM/yyyy";
                        break;
                    case "us":
                        dateformat = "MM/dd/yyyy";
                        break;
                    case "iso":
                        dateformat = "yyyy/MM/dd";
                        break;
                    default:
                        // An unknown or missing option throws before anything is saved.
                        throw new Exception("Invalid dateformat");
                }

                objWebUser.DateFormat = dateformat;

                DB.ExecuteNonQuery("WebUser_UpdateDateFormat", DB.NewDBParameter("@dateformat", dateformat), DB.NewDBParameter("@userid", objWebUser.PageID));

                // Storing the changed object back in the session keeps later requests in step with
                // the database update above.
                context.Session["ObjWebUser"] = objWebUser;

            }
            else
            {

                #region WebService part of the Deceiving Page

                // Requests without a recognised "__requesttype__" fall through and do nothing.
                switch (context.Request["__requesttype__"])
                {
                    case "SaveTabs":
                        // The tab id is read from "tabstoragearr" and the template id from
                        // "tabdata_widget_id"; a missing value converts to 0, and a template id of
                        // 0 later makes SaveTabs throw.
                        var tabId = System.Convert.ToInt32(context.Request.QueryString["tabstoragearr"]);
                        var templateId = System.Convert.ToInt32(context.Request.QueryString["tabdata_widget_id"]);

                        SaveTabs(tabId, templateId);
                        break;

                    case "DeceivingPageClose":
                                             
                        DeceivingPageClose();
                        break;

                    default:
                        break;

                }

                #endregion
            }
        }

        private static void DeceivingPageClose()
        {
            // The cookie is set to "true" and expires ten years after the current local time.
            HttpContext.Current.Response.Cookies["ShowDeceivingPage"].Value = "true";
            HttpContext.Current.Response.Cookies["ShowDeceivingPage"].Expires = System.DateTime.Now.AddYears(10);

        }

        private static void SaveTabs(int tabId, int templateId)
        {

            string tabIdText = tabId.ToString();
            string templateIdText = templateId.ToString();

            int columnCount = 1; int webmodlCount = 0;
            int newModsPerColumn = 1;

            DataTable dtabletabwlist = DB.ExecuteDataset("GetTabdata_arr_Tabs", DB.NewDBParameter("@ajaxdashboard_tab_id", tabId));

            // The template id sets how many widgets go in each column: 1 gives 1, 2 to 4 give 2, 5
            // to 7 give 3, and 8 gives 4. Any other id throws after the rows are read but before
            // any update is made.
            switch (templateId)
            {
                case 1:

                    newModsPerColumn = 1;
                    break;

                case 2:
                case 3:
                case 4:

                    newModsPerColumn = 2;
                    break;

                case 5:
                case 6:
                case 7:

                    newModsPerColumn = 3;
                    break;

                case 8:

                    newModsPerColumn = 4;
                    break;
                default:
                    throw new Exception("unexpected tc template id");
            }

            foreach (DataRow row in dtabletabwlist.Rows)
            {
                // Widgets fill the columns in row order. With 2 per column and five rows, the
                // positions come out as (1,col1), (2,col1), (1,col2), (2,col2) and (1,col3). The
                // post-increment compares the old count, and a full column resets it to 1 and
                // moves to the next column.
                if (webmodlCount++ >= newModsPerColumn)
                {

                    webmodlCount = 1;
                    columnCount++;

                }

                DB.ExecuteNonQuery("Tabs_UpdateColumnsPos", DB.NewDBParameter("@ajaxdashboard_column_id", row["ajaxdashboard_column_id"]), DB.NewDBParameter("@ajaxdashboard_widget_loadpos", webmodlCount), DB.NewDBParameter("@ajaxdashboard_widget_columnnr", columnCount));

            }

            // The tab's column number is set to the template id itself, passed as text, after all
            // the widget positions have been written.
            DB.ExecuteNonQuery("Tabs_UpdateColumnNrs", DB.NewDBParameter("@ajaxdashboard_widget_columnnr", templateIdText), DB.NewDBParameter("@ajaxdashboard_tab_id", tabIdText));

        }
    }
}
