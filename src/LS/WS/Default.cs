/*
 * Builds a dashboard tab. The tab comes from the id query value or else from the first tab passed
 * in, and it must belong to the current user before its layout template is applied. Load drives
 * the whole sequence. When a postback selects a different template, SetWidgetPositions re-flows
 * the tab's widgets into the new number of columns and stores the template before anything is
 * drawn. LoadWidgets then creates the template's column divs, places each widget into a column by
 * its Position through LoadWidget, and collects client script into loadertext. LoadLeftRows binds
 * the list of all tabs.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace LS.WS
{
    public static class Default
    {
        /// <summary>
        /// template, pageHeader, mainWidgets and listDiv are page controls that are filled in
        /// place. dsTabs is read only when no non-zero tab id is available. tabID and templateID
        /// come back as the tab and template actually shown.
        /// </summary>
        public static void Load(object sender, EventArgs e, ref int tabID, ref int templateID, out int numberOfWidgets, ref string loadertext, ref DataTable dsTabs, RadioButtonList template, HtmlGenericControl pageHeader, HtmlGenericControl mainWidgets, DataList listDiv)
        {
            var page = (Page) HttpContext.Current.Handler;
            var context = HttpContext.Current;
            // The first request in a session reads the events path row; when actions are
            // suppressed, the session value is set empty and the response redirects to tab 1 once.
            if (context.Session["ActionsPath"] == null)
            {
                var dbActionPath = DB.ExecuteDataset("select * from Events_Path");
                bool suppressActions;
                bool.TryParse(dbActionPath.Rows[0]["SuppressActions"].ToString(), out suppressActions);
                if (suppressActions)
                {
                    context.Session["ActionsPath"] = string.Empty;
                    // Response.Redirect with a single argument ends the response, so the rest of
                    // this method does not run on this request.
                    context.Response.Redirect("default.aspx?id=1");
                }
                else
                {
                    // Otherwise a fixed non-empty value is stored, so later requests in the
                    // session skip this lookup.
                    context.Session["ActionsPath"] = "RalvorixEvent";
                }
            }
            if (context.Request.QueryString["id"] != null)
            {
                // A non-numeric id makes Convert.ToInt32 throw a FormatException.
                tabID = Convert.ToInt32(context.Request.QueryString["id"]);
            }
            // Tab id 0, meaning no query value and a zero default from the caller, falls back to
            // the first tab's Tab_ID.
            if ((tabID == 0) && (dsTabs.Rows.Count > 0))
            {
                tabID = Convert.ToInt32(dsTabs.Rows[0]["Tab_ID"]);
            }
            var dsMain = DB.ExecuteDataset("p_DashboardGetTab", DB.NewDBParameter("@Pagename_ID", tabID));
            if (dsMain.Rows.Count == 0)
            {
                throw new Exception("Invalid tab ID.");
            }
            // The tab's UserID must equal the current user's PageID; otherwise viewing is refused
            // with an exception.
            if (int.Parse(dsMain.Rows[0]["UserID"].ToString()) != User.Current().PageID)
            {
                throw new Exception("You don't have permissions to view this page.");
            }
            if (dsMain.Rows.Count > 0)
            {
                // The Template column is unboxed with a cast, so it must be stored as an int.
                templateID = (int) dsMain.Rows[0]["Template"];
            }
            // On first load, the radio list shows the stored template. On a postback, a differing
            // selection means the layout was switched, so positions and the stored template are
            // updated before widgets are built, and the header's inline style is cleared.
            if (!page.IsPostBack)
            {
                template.SelectedValue = templateID.ToString();
            }
            else if (template.SelectedValue != templateID.ToString())
            {
                templateID = Convert.ToInt32(template.SelectedValue);
                SetWidgetPositions(tabID, templateID);
                pageHeader.Style.Clear();
            }
            // LoadWidgets reads the template from the database, so it sees the value
            // SetWidgetPositions has just saved.
            LoadLeftRows(listDiv);
            LoadWidgets(tabID, out numberOfWidgets, mainWidgets, ref loadertext, page);
        }

        /// <summary>
        /// Renumbers every widget on the tab into rows of at most maxWidgetsPerRow, keeping their
        /// current Row/Position order, then stores the template. Template 1 allows one widget per
        /// row, 2–4 allow two, 5–7 three and 8 four; any other value throws before any update is
        /// made.
        /// </summary>
        private static void SetWidgetPositions(int tabid, int templateID)
        {
            var tabidStr = tabid.ToString();
            var templateidStr = templateID.ToString();
            var row = 1;
            var n = 0;
            var maxWidgetsPerRow = 1;
            var appsDataSet = DB.ExecuteDataset("SELECT *, id, row, position FROM Events_Accounts Where Tab_ID=@Tab_ID Order By Row,Position", DB.NewDBParameter("@Tab_ID", tabid));
            switch (templateID)
            {
                case 1:
                    maxWidgetsPerRow = 1;
                    break;
                case 2:
                case 3:
                case 4:
                    maxWidgetsPerRow = 2;
                    break;
                case 5:
                case 6:
                case 7:
                    maxWidgetsPerRow = 3;
                    break;
                case 8:
                    maxWidgetsPerRow = 4;
                    break;
                default:
                    throw new Exception("Invalid template ID.");
            }
            // n counts the widgets in the current row; once it has reached the limit it restarts
            // at 1 on a new row. With two per row, five widgets get (row, position) (1,1), (1,2),
            // (2,1), (2,2), (3,1).
            foreach (DataRow r in appsDataSet.Rows)
            {
                if (n++ >= maxWidgetsPerRow)
                {
                    n = 1;
                    row++;
                }
                // One update per widget, keyed by Account_ID, which must be an int column for the
                // cast.
                DB.ExecuteNonQuery("Update Events_Accounts Set position=@Position,row=@row Where Account_ID=@Account_ID", DB.NewDBParameter("@Account_ID", (int) r["Account_ID"]), DB.NewDBParameter("@Position", n), DB.NewDBParameter("@row", row));
            }
            // The template and tab id are passed as strings in this update.
            DB.ExecuteNonQuery("Update Events_Pagename Set Template=@templateid Where Pagename_ID=@Tab_ID", DB.NewDBParameter("@templateid", templateidStr), DB.NewDBParameter("@Tab_ID", tabidStr));
        }

        /// <summary>
        /// numberOfWidgets counts every widget row of the tab, including rows that end up not
        /// shown. All four column divs are always created, but only as many as the template needs
        /// are added to control: one for template 1, two for 2–4, three for 5–7 and four for 8; any
        /// other value adds none.
        /// </summary>
        private static void LoadWidgets(int id, out int numberOfWidgets, HtmlGenericControl control, ref string loadertext, Page page)
        {
            var dsTab = DB.ExecuteDataset("SELECT * FROM Events_Pagename Where Pagename_ID=@Pagename_ID", DB.NewDBParameter("@Pagename_ID", id));
            page.Header.Title = dsTab.Rows[0]["Name"] + " - Dashboard";
            var templateIndex = Convert.ToInt32(dsTab.Rows[0]["Template"]);
            var appsDataSet = DB.ExecuteDataset("SELECT * FROM Events_Accounts Where Tab_ID=@Tab_ID ORDER BY Row,Position", DB.NewDBParameter("@Tab_ID", id));
            numberOfWidgets = appsDataSet.Rows.Count;
            var tdCol1 = new HtmlGenericControl("div");
            tdCol1.ID = "firstCol";
            tdCol1.Attributes.Add("class", "widgetCol");
            tdCol1.Attributes.Add("style", "padding-right:10px;");
            var tdCol2 = new HtmlGenericControl("div");
            tdCol2.ID = "dblCol1";
            tdCol2.Attributes.Add("class", "widgetCol");
            tdCol2.Attributes.Add("style", "width: 350px;");
            var tdCol3 = new HtmlGenericControl("div");
            tdCol3.ID = "dblCol2";
            tdCol3.Attributes.Add("class", "widgetCol");
            tdCol3.Attributes.Add("style", "width: 350px;");
            var tdCol4 = new HtmlGenericControl("div");
            tdCol4.ID = "dblCol3";
            tdCol4.Attributes.Add("class", "widgetCol");
            tdCol4.Attributes.Add("style", "width: 250px;");
            // Each branch sets the width split of its columns, e.g. template 3 gives 35% and 65%,
            // and adds the columns in order, so firstCol is always the leftmost.
            if (templateIndex.Equals(1))
            {
                tdCol1.Attributes.Add("style", "width:100%");
                control.Controls.Add(tdCol1);
            }
            else if (templateIndex.Equals(2))
            {
                tdCol1.Attributes.Add("style", "width:50%");
                tdCol2.Attributes.Add("style", "width:50%");
                control.Controls.Add(tdCol1);
                control.Controls.Add(tdCol2);
            }
            else if (templateIndex.Equals(3))
            {
                tdCol1.Attributes.Add("style", "width:35%");
                tdCol2.Attributes.Add("style", "width:65%");
                control.Controls.Add(tdCol1);
                control.Controls.Add(tdCol2);
            }
            else if (templateIndex.Equals(4))
            {
                tdCol1.Attributes.Add("style", "width:65%");
                tdCol2.Attributes.Add("style", "width:35%");
                control.Controls.Add(tdCol1);
                control.Controls.Add(tdCol2);
            }
            else if (templateIndex.Equals(5))
            {
                tdCol1.Attributes.Add("style", "width:33%");
                tdCol2.Attributes.Add("style", "width:33%");
                tdCol3.Attributes.Add("style", "width:34%");
                control.Controls.Add(tdCol1);
                control.Controls.Add(tdCol2);
                control.Controls.Add(tdCol3);
            }
            else if (templateIndex.Equals(6))
            {
                tdCol1.Attributes.Add("style", "width:35%");
                tdCol2.Attributes.Add("style", "width:50%");
                tdCol3.Attributes.Add("style", "width:15%");
                control.Controls.Add(tdCol1);
                control.Controls.Add(tdCol2);
                control.Controls.Add(tdCol3);
            }
            else if (templateIndex == 7)
            {
                tdCol1.Attributes.Add("style", "width:50%");
                tdCol2.Attributes.Add("style", "width:35%");
                tdCol3.Attributes.Add("style", "width:15%");
                control.Controls.Add(tdCol1);
                control.Controls.Add(tdCol2);
                control.Controls.Add(tdCol3);
            }
            else if (templateIndex == 8)
            {
                tdCol1.Attributes.Add("style", "width:25%");
                tdCol2.Attributes.Add("style", "width:25%");
                tdCol3.Attributes.Add("style", "width:25%");
                tdCol4.Attributes.Add("style", "width:25%");
                control.Controls.Add(tdCol1);
                control.Controls.Add(tdCol2);
                control.Controls.Add(tdCol3);
                control.Controls.Add(tdCol4);
            }


            // loadertext is reset only when the tab has widgets; with none, the caller's text is
            // left unchanged.
            if (appsDataSet.Rows.Count > 0)
            {
                loadertext = string.Empty;
                foreach (DataRow row in appsDataSet.Rows)
                {
                    var worked = false;
                    Control c;
                    // Position 1–4 selects the column div. A row with any other Position, or whose
                    // module is missing, gets no control and no script. A widget placed in a
                    // column that the template did not add is attached to a div that is not on the
                    // page.
                    if (row["Position"].Equals(1))
                    {
                        c = LoadWidget(row["AccountName"].ToString(), System.Convert.ToInt32(row["Account_ID"]), row["WidgetMaximized"].ToString());
                        if (c != null)
                        {
                            tdCol1.Controls.Add(c);
                            worked = true;
                        }
                    }
                    else if (row["Position"].Equals(2))
                    {
                        c = LoadWidget(row["AccountName"].ToString(), Convert.ToInt32(row["Account_ID"]), row["WidgetMaximized"].ToString());
                        if (c != null)
                        {
                            tdCol2.Controls.Add(c);
                            worked = true;
                        }
                    }
                    else if (row["Position"].Equals(3))
                    {
                        c = LoadWidget(row["AccountName"].ToString(), Convert.ToInt32(row["Account_ID"]), row["WidgetMaximized"].ToString());
                        if (c != null)
                        {
                            tdCol3.Controls.Add(c);
                            worked = true;
                        }
                    }
                    else if (row["Position"].Equals(4))
                    {
                        c = LoadWidget(row["AccountName"].ToString(), Convert.ToInt32(row["Account_ID"]), row["WidgetMaximized"].ToString());
                        if (c != null)
                        {
                            tdCol4.Controls.Add(c);
                            worked = true;
                        }
                    }
                    // For each placed widget, calls to HideLoader, Ajax_Request, InitWidget and
                    // ShowWidget are appended in that order, all using the row's AccountName. The
                    // module name comes from a second read of the account's module rows.
                    if (worked)
                    {
                        var moduleRows = DB.ExecuteDataset("SELECT * FROM Events_Modules WHERE Account_ID = @Account_ID", DB.NewDBParameter("@Account_ID", row["Account_ID"].ToString()));
                        if (moduleRows.Rows.Count > 0)
                        {
                            loadertext += "HideLoader('" + Strings.StripLeftSlash(moduleRows.Rows[0]["ModuleName"].ToString()) + "', " + row["AccountName"] + ", false);";
                            loadertext += "Ajax_Request(" + row["AccountName"] + ", true );";
                            loadertext += "InitWidget('" + row["AccountName"] + "');";
                            loadertext += "ShowWidget('" + row["AccountName"] + "');";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a widget frame for the account, or null when the account has no module row or
        /// the first module's file is missing under ls.modules/. The frame is a MainWidget div with
        /// the account name as its id, a header with a move cursor holding the module icon, a
        /// content div showing a loader image, and a footer.
        /// </summary>
        private static Control LoadWidget(string accountname, int accountId, string maximized)
        {
            var result = string.Empty;
            var dsModuleRows = DB.ExecuteDataset("SELECT * FROM Events_Modules WHERE Account_ID = @Account_ID", DB.NewDBParameter("@Account_ID", accountId));
            if (dsModuleRows.Rows.Count > 0)
            {
                if (System.IO.File.Exists(HttpContext.Current.Server.MapPath("ls.modules/" + dsModuleRows.Rows[0]["ModuleName"])))
                {
                    // ModuleClass is trimmed and passed, together with the account name, to
                    // MinMaxWidget in the icon's onclick.
                    result = dsModuleRows.Rows[0]["ModuleClass"].ToString().Trim();

                    var moduleWidgetMain = new HtmlGenericControl("div");
                    moduleWidgetMain.Attributes.Add("class", "MainWidget");
                    moduleWidgetMain.Attributes.Add("id", accountname);
                    moduleWidgetMain.Attributes.Add("showmaximized", maximized);

                    var whMainDiv = new HtmlGenericControl("div");
                    whMainDiv.Attributes.Add("class", "widgetHeader");
                    whMainDiv.Attributes.Add("style", "cursor:move;");
                    // maxed_mode must be the boolean true to get the icon with a pointer cursor
                    // and a maximize tooltip; otherwise the icon gets an empty title.
                    if (dsModuleRows.Rows[0]["maxed_mode"].Equals(true))
                    {
                        whMainDiv.InnerHtml = "<img id=\"widgetMaxMin" + accountname + "\" class=\"widgetIconImg\" width=\"16\" height=\"16\" src=\"" + Strings.StripLeftSlash(dsModuleRows.Rows[0]["ModuleIconLocation"].ToString()) + "\" onclick=\"MinMaxWidget('" + accountname + "','" + result + "',event)\" style=\"cursor:pointer;padding-right:2px;\" title=\"Click to maximize widget\" />";
                    }
                    else
                    {
                        whMainDiv.InnerHtml = "<img id=\"widgetMaxMin" + accountname + "\" class=\"widgetIconImg\" width=\"16\" height=\"16\" src=\"" + Strings.StripLeftSlash(dsModuleRows.Rows[0]["ModuleIconLocation"].ToString()) + "\" onclick=\"MinMaxWidget('" + accountname + "','" + result + "',event)\" style=\"padding-right:2px;\" title=\"\" />";
                    }
                    moduleWidgetMain.Controls.Add(whMainDiv);
                    var contentDiv = new HtmlGenericControl("div");
                    contentDiv.Attributes.Add("class", "widgetContent");
                    contentDiv.Attributes.Add("id", "content" + accountname);
                    contentDiv.InnerHtml = "<img src=\"" + General.PathPrefix() + "images/window/ajax-loader.gif\" height=\"16\" width=\"16\" alt=\"\" />";
                    moduleWidgetMain.Controls.Add(contentDiv);
                    var footerMainDiv = new HtmlGenericControl("div");
                    footerMainDiv.Attributes.Add("class", "footer");
                    footerMainDiv.InnerHtml = "&nbsp;";
                    moduleWidgetMain.Controls.Add(footerMainDiv);
                    return moduleWidgetMain;
                }
                return null;
            }
            return null;
        }

        private static void LoadLeftRows(DataList listDiv)
        {
            var dsTabRows = DB.ExecuteDataset("SELECT * FROM Events_Pagename");
            foreach (DataRow row in dsTabRows.Rows)
            {
                // Names are stripped in the in-memory table only, before binding; this method
                // writes nothing back.
                row["Name"] = Strings.StripLeftSlash(row["Name"].ToString());
            }

            listDiv.DataSource = dsTabRows;
            listDiv.DataBind();
        }
    }
}
