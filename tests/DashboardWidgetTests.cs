/*
 * Covers the widget handler and the pages around dashboard widgets: tabs and widget rows in the
 * Ajaxdashboard tables, tab sets, tab groups, date-format settings, custom widgets with their
 * per-software settings, dashboard pages and custom scan rules. Each test seeds rows with
 * site.Sql, calls a page or WidgetHandler.ashx with an action in the query string, then checks the
 * plain-text or JSON answer and the rows left behind. Rows meant to count as the current user's
 * carry the PageID that PageId reads; pageId + 1 stands for some other user.
 */
using System.Net;
using Xunit;

[Collection("site")]
public class DashboardWidgetTests
{
    readonly Site site;
    public DashboardWidgetTests(Site site) { this.site = site; }

    /// <summary>
    /// GetStringAsync throws for a non-success status, so error cases use GetAsync and AssertError
    /// instead.
    /// </summary>
    string Get(string url) { return site.Session().GetStringAsync(url).Result; }

    /// <summary>
    /// Loading Usersettings.aspx makes sure the anonymous preferences row exists before its PageID
    /// is read.
    /// </summary>
    int PageId()
    {
        Get("Usersettings.aspx");
        return int.Parse(site.Sql("SELECT PageID FROM uws_preferences WHERE UserLogin = 'Anonymous\\Anonymous'"));
    }

    /// <summary>
    /// Matches the expected message only as the start of the quoted text on the error page.
    /// </summary>
    static void AssertError(HttpResponseMessage response, string error)
    {
        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Contains("The error that caused this bug: \"" + error, response.Content.ReadAsStringAsync().Result);
    }

    [Fact]
    public void TheHandlerAddsTheUsersTabsAndDeletesThemUntilNoneIsLeft()
    {
        int pageId = PageId();
        // Removes this user's tabs and adds tab 40 under pageId + 1, which none of the deletes
        // below may remove.
        site.Sql("DELETE FROM Ajaxdashboard_tab WHERE UserId = " + pageId + "; INSERT INTO Ajaxdashboard_tab (ajaxdashboard_tab_id, tab_name, UserId) VALUES (40, 'other', " + (pageId + 1) + ")");
        var session = site.Session();
        // AddTabs answers the new tab's ID as plain text.
        string first = session.GetStringAsync("WidgetHandler.ashx?action=AddTabs&the_tab_string=Servers").Result;
        string second = session.GetStringAsync("WidgetHandler.ashx?action=AddTabs&the_tab_string=Clients").Result;
        Assert.Equal("Servers|" + pageId, site.Sql("SELECT tab_name, UserId FROM Ajaxdashboard_tab WHERE ajaxdashboard_tab_id = " + first));
        site.Sql($"INSERT INTO Ajaxdashboard_column (ajaxdashboard_column_id, ajaxdashboard_tab_id) VALUES (41, {first}), (42, {second})");
        // Deleting a tab removes its column rows (41 goes, 42 stays) and answers the ID of the
        // user's remaining tab.
        Assert.Equal(second, session.GetStringAsync("WidgetHandler.ashx?action=DeleteTabs&tab_value=" + first).Result);
        Assert.Equal("42", site.Sql("SELECT group_concat(ajaxdashboard_column_id) FROM Ajaxdashboard_column WHERE ajaxdashboard_column_id IN (41, 42)"));
        // The user's last tab cannot be deleted, and neither can another user's tab; both answer
        // ERR.
        Assert.Equal("ERR", session.GetStringAsync("WidgetHandler.ashx?action=DeleteTabs&tab_value=" + second).Result);
        Assert.Equal("ERR", session.GetStringAsync("WidgetHandler.ashx?action=DeleteTabs&tab_value=40").Result);
        Assert.Equal("40", site.Sql("SELECT group_concat(ajaxdashboard_tab_id) FROM Ajaxdashboard_tab WHERE ajaxdashboard_tab_id = 40 OR UserId = " + pageId));
    }

    [Fact]
    public void TheHandlerAddsAWidgetFromTheCatalogueWhenItsPageExists()
    {
        // Catalogue row 50 points to a page that does not exist, and tab 51 belongs to the current
        // user.
        site.Sql("INSERT INTO Ajaxdashboard_widget VALUES (50, 'Gone', 'Gone', 'images/gone.png', 'ls.modules/Gone.aspx'); INSERT INTO Ajaxdashboard_tab (ajaxdashboard_tab_id, UserId) VALUES (51, " + PageId() + ")");
        string answer = Get("WidgetHandler.ashx?action=GetWidgets&widget_id=2&ajaxdb_tab=51&loadpos=3");
        string id = answer.Split('|')[0];
        // The answer is the new column row's ID followed by the catalogue fields of widget 2, all
        // separated by '|'.
        Assert.Equal(id + "|Chart|/images/widgets/chart.png|chart|/ls.modules/Chart.aspx", answer);
        // The new row sits on tab 51 in column 1 at the requested load position 3.
        Assert.Equal("51|2|1|3", site.Sql("SELECT ajaxdashboard_tab_id, ajaxdashboard_widget_id, ajaxdashboard_widget_columnnr, ajaxdashboard_widget_loadpos FROM Ajaxdashboard_column WHERE ajaxdashboard_column_id = " + id));
        // A widget whose page is missing answers ERRDELETE and an unknown ID answers
        // NoWidgetFound; neither adds a row, so the count stays 1.
        Assert.Equal("ERRDELETE", Get("WidgetHandler.ashx?action=GetWidgets&widget_id=50&ajaxdb_tab=51&loadpos=4"));
        Assert.Equal("NoWidgetFound", Get("WidgetHandler.ashx?action=GetWidgets&widget_id=99&ajaxdb_tab=51&loadpos=4"));
        Assert.Equal("1", site.Sql("SELECT COUNT(*) FROM Ajaxdashboard_column WHERE ajaxdashboard_tab_id = 51"));
        Assert.Equal("", Get("WidgetHandler.ashx?action=DeleteWidgets&widget_id=" + id));
        Assert.Equal("0", site.Sql("SELECT COUNT(*) FROM Ajaxdashboard_column WHERE ajaxdashboard_tab_id = 51"));
    }

    [Fact]
    public void TheHandlerMovesAWidgetAndSetsATabsTemplate()
    {
        int pageId = PageId();
        // Tabs 60 and 61 belong to the user and tab 62 to pageId + 1. Column rows 60 to 63 sit on
        // tab 60, row 64 on tab 61, and rows 65 and 66 on tab 62.
        site.Sql($"INSERT INTO Ajaxdashboard_tab (ajaxdashboard_tab_id, UserId) VALUES (60, {pageId}), (61, {pageId}), (62, {pageId + 1});" +
                 "INSERT INTO Ajaxdashboard_column (ajaxdashboard_column_id, ajaxdashboard_tab_id, ajaxdashboard_widget_id, ajaxdashboard_widget_loadpos) VALUES (60, 60, 3, 1), (61, 60, 7, 2), (62, 60, 8, 3), (63, 60, 5, 4), (64, 61, 3, 1), (65, 62, 3, 1), (66, 62, 5, 2)");
        // Sort moves a widget row to the given column and load position and answers an empty body.
        Assert.Equal("", Get("WidgetHandler.ashx?action=Sort&widget_id=63&columnnr=4&loadpos=9"));
        Assert.Equal("4|9", site.Sql("SELECT ajaxdashboard_widget_columnnr, ajaxdashboard_widget_loadpos FROM Ajaxdashboard_column WHERE ajaxdashboard_column_id = 63"));
        Get("WidgetHandler.ashx?action=SaveTemplate&ajaxdb_tab=60&template=1");
        // Tab 60 now stores template 1, and rows 60 to 64 read columns 2, 3, 3, 4 and 1; row 64 is
        // on tab 61 and keeps column 1.
        Assert.Equal("1|2,3,3,4,1", site.Sql("SELECT t.ajaxdashboard_widget_columnnr, group_concat(c.ajaxdashboard_widget_columnnr) FROM Ajaxdashboard_tab t, (SELECT * FROM Ajaxdashboard_column ORDER BY ajaxdashboard_column_id) c WHERE t.ajaxdashboard_tab_id = 60 AND c.ajaxdashboard_column_id BETWEEN 60 AND 64"));
        Get("WidgetHandler.ashx?action=SaveTemplate&ajaxdb_tab=61&template=6");
        // Template 6 on tab 61 leaves its widget in column 1.
        Assert.Equal("6|1", site.Sql("SELECT t.ajaxdashboard_widget_columnnr, c.ajaxdashboard_widget_columnnr FROM Ajaxdashboard_tab t, Ajaxdashboard_column c WHERE t.ajaxdashboard_tab_id = 61 AND c.ajaxdashboard_column_id = 64"));
        Get("WidgetHandler.ashx?action=Sort&widget_id=65&columnnr=4&loadpos=9");
        Get("WidgetHandler.ashx?action=SaveTemplate&ajaxdb_tab=62&template=1");
        Get("WidgetHandler.ashx?action=DeleteWidgets&widget_id=66");
        // Tab 62 carries pageId + 1. After the Sort, SaveTemplate and DeleteWidgets calls it reads
        // template 1, and both of its rows are still there in column 1 at load positions 1 and 2.
        Assert.Equal("1|1:1 1:2", site.Sql("SELECT t.ajaxdashboard_widget_columnnr, group_concat(c.ajaxdashboard_widget_columnnr || ':' || c.ajaxdashboard_widget_loadpos, ' ') FROM Ajaxdashboard_tab t, Ajaxdashboard_column c WHERE t.ajaxdashboard_tab_id = 62 AND c.ajaxdashboard_tab_id = 62"));
    }

    [Fact]
    public void TheTabSetEditorLoadsASetAndSavesTheEditedOneAsNew()
    {
        site.Sql("INSERT INTO tblDashboards (ID, Tabs, ForUserID) VALUES (70, 'Servers;Clients', 1)");
        // The textarea content starts after a newline; carriage returns are stripped first so the
        // check holds for either line ending.
        Assert.Contains(">\nServers;Clients</textarea>", Get("AddTabs.aspx?id=70").Replace("\r", ""));
        // Saving the edited text inserts a new set owned by the current user and leaves set 70
        // unchanged. The new ID is the text before the first '<' of the answer.
        var response = Site.PostBack(site.Session(), "AddTabs.aspx?id=70", ("txtTabs", "Servers;Printers"));
        string id = response.Content.ReadAsStringAsync().Result.Split('<')[0].Trim();
        Assert.Equal("Servers;Printers|" + PageId(), site.Sql("SELECT Tabs, ForUserID FROM tblDashboards WHERE ID = " + id));
        Assert.Equal("Servers;Clients", site.Sql("SELECT Tabs FROM tblDashboards WHERE ID = 70"));
        // A non-numeric id fails while being parsed as a number.
        AssertError(site.Session().GetAsync("AddTabs.aspx?id=x").Result, "Input string was not in a correct format.");
    }

    [Fact]
    public void RemovingATabGroupDeletesOnlyTheUsersTabsOfThatGroup()
    {
        int pageId = PageId();
        // Groups 80 and 81 carry the user's ID in both of the middle values, 82 carries pageId + 1
        // in the fourth value, and 83 is in group 9 instead of 8.
        site.Sql($"INSERT INTO pagestabgroups VALUES (80, 'a', {pageId}, {pageId}, 8), (81, 'b', {pageId}, {pageId}, 8), (82, 'c', {pageId}, {pageId + 1}, 8), (83, 'd', {pageId}, {pageId}, 9)");
        var response = site.Session().PostAsync("removetab.aspx", new FormUrlEncodedContent(new Dictionary<string, string> { ["tabgroup"] = "8" })).Result;
        // Removing group 8 answers an empty message, and of these IDs only 82 and 83 remain in
        // pagestabs.
        Assert.Equal("{\"message\":\"\"}", response.Content.ReadAsStringAsync().Result);
        Assert.Equal("82,83", site.Sql("SELECT group_concat(tabid) FROM pagestabs WHERE tabid >= 80"));
    }

    [Fact]
    public void UserSettingsShowAndSaveTheDateFormat()
    {
        // Keeps the current format so the finally block can restore it.
        string before = site.Sql("SELECT DateFormat FROM uws_preferences WHERE UserLogin = 'Anonymous\\Anonymous'");
        try
        {
            string page = Get("Usersettings.aspx");
            Assert.Contains("<div id=\"webusername\">Anonymous</div>", page);
            Assert.Contains("<div id=\"dateformat\">" + before + "</div>", page);
            var session = site.Session();
            // Posting 'iso' checks that radio button and stores yyyy/MM/dd, with slashes, unlike
            // the wizard's yyyy-MM-dd.
            page = Site.PostBack(session, "Usersettings.aspx", ("dateformat", "iso")).Content.ReadAsStringAsync().Result;
            Assert.Contains("value=\"iso\" checked=\"checked\"", page);
            Assert.Equal("yyyy/MM/dd", site.Sql("SELECT DateFormat FROM uws_preferences WHERE UserLogin = 'Anonymous\\Anonymous'"));
            Assert.Contains("<div id=\"dateformat\">yyyy/MM/dd</div>", session.GetStringAsync("Usersettings.aspx").Result);
            // An unknown format name fails with 'Invalid dateformat'.
            AssertError(Site.PostBack(site.Session(), "Usersettings.aspx", ("dateformat", "julian")), "Invalid dateformat");
        }
        finally { site.Sql("UPDATE uws_preferences SET DateFormat = '" + before + "'"); }
    }

    [Fact]
    public void SaveTabsFillsTheColumnsOfTheTemplateInOrder()
    {
        // Tab 90 belongs to user ID 999, and its five column rows are inserted out of order.
        site.Sql("INSERT INTO Ajaxdashboard_tab (ajaxdashboard_tab_id, UserId) VALUES (90, 999);" +
                 "INSERT INTO Ajaxdashboard_column (ajaxdashboard_column_id, ajaxdashboard_tab_id, ajaxdashboard_widget_columnnr, ajaxdashboard_widget_loadpos) VALUES (90, 90, 2, 1), (91, 90, 1, 2), (92, 90, 1, 1), (93, 90, 3, 1), (94, 90, 2, 2)");
        Assert.Equal(HttpStatusCode.OK, site.Session().GetAsync("Usersettings.aspx?__requesttype__=SaveTabs&tabstoragearr=90&tabdata_widget_id=2").Result.StatusCode);
        // Template 2 is stored on the tab. Read back sorted by column and position, the rows keep
        // the values they were inserted with: 92 and 91 in column 1, 90 and 94 in column 2, and 93
        // in column 3.
        Assert.Equal("2|92:1:1 91:1:2 90:2:1 94:2:2 93:3:1", site.Sql("SELECT (SELECT ajaxdashboard_widget_columnnr FROM Ajaxdashboard_tab WHERE ajaxdashboard_tab_id = 90), group_concat(ajaxdashboard_column_id || ':' || ajaxdashboard_widget_columnnr || ':' || ajaxdashboard_widget_loadpos, ' ') FROM (SELECT * FROM Ajaxdashboard_column WHERE ajaxdashboard_tab_id = 90 ORDER BY ajaxdashboard_widget_columnnr, ajaxdashboard_widget_loadpos)"));
        // Template id 9 is refused, and the stored template stays 2.
        AssertError(site.Session().GetAsync("Usersettings.aspx?__requesttype__=SaveTabs&tabstoragearr=90&tabdata_widget_id=9").Result, "unexpected tc template id");
        Assert.Equal("2", site.Sql("SELECT ajaxdashboard_widget_columnnr FROM Ajaxdashboard_tab WHERE ajaxdashboard_tab_id = 90"));
    }

    [Fact]
    public void ClosingTheDeceivingPageSetsItsCookieForTenYears()
    {
        var response = site.Session().GetAsync("Usersettings.aspx?__requesttype__=DeceivingPageClose").Result;
        // Exactly one Set-Cookie header may set ShowDeceivingPage.
        string cookie = response.Headers.GetValues("Set-Cookie").Single(c => c.StartsWith("ShowDeceivingPage="));
        Assert.StartsWith("ShowDeceivingPage=true", cookie);
        // The expiry is compared at day precision, using the weekday-day-month-year form of the
        // expires attribute.
        Assert.Contains("expires=" + DateTime.UtcNow.AddYears(10).ToString("ddd, dd MMM yyyy"), cookie);
    }

    /// <summary>
    /// Each widget page answers 500 with a stack trace in which LS.BaseControl.LoadState is called
    /// from the Load method of the named widget class. The class name's casing differs from the
    /// page name for Dashboard and EventFilter.
    /// </summary>
    [Theory]
    [InlineData("Bookmarks", "Bookmarks")]
    [InlineData("Chart", "Chart")]
    [InlineData("Dashboard", "DashBoard")]
    [InlineData("EventFilter", "Eventfilter")]
    [InlineData("EventSummary", "EventSummary")]
    [InlineData("OneReport", "OneReport")]
    public void AWidgetPageRunsItsCodeUpToTheHiddenStateStatement(string page, string helper)
    {
        var response = site.Session().GetAsync("ls.modules/" + page + ".aspx").Result;
        string text = response.Content.ReadAsStringAsync().Result;
        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Matches("at LS.BaseControl.LoadState \\(\\)[^\"]*at LS.Widgets." + helper + ".Load", text);
    }

    [Fact]
    public void TheReportListWidgetListsAnOwnersLatestReportsWithTheirTotals()
    {
        // Two reports belong to different owners. The objects row maps widgetrep1 to a query that
        // returns three rows.
        site.Sql("INSERT INTO tblReporting VALUES ('widgetrep1', 'Disks', 'owner1'), ('widgetrep2', 'Printers', 'owner2');" +
                 "INSERT INTO TBLREPORTRESULT VALUES ('widgetrep1', '2026-03-04 10:20:00', '2026-03-04 00:00:00', '2026-03-04 10:20:00'), ('widgetrep2', '2026-03-05 10:20:00', '2026-03-05 00:00:00', '2026-03-05 10:20:00');" +
                 "INSERT INTO objects VALUES ('widgetrep1', 'SELECT 1 UNION SELECT 2 UNION SELECT 3')");
        // Only owner1's report is listed: its ID, the row count 3 from that query, its name, and
        // the third and fourth result columns formatted as US dates.
        Assert.Equal("{\"Error\":false,\"Emsg\":\"\",\"AddedRows\":[[\"widgetrep1\",\"3\",\"Disks\",\"3/4/2026 12:00:00 AM\",\"3/4/2026 10:20:00 AM\"]],\"Columns\":[]}",
            Get("ls.modules/WidgetActions.aspx?reportwidgetAction=exportlist&rlselectreport=owner1"));
    }

    [Fact]
    public void CustomWidgetsAreCreatedListedAndUpdatedOneByOne()
    {
        // Emptying cfwidget makes the next new widget get ID 1000.
        site.Sql("DELETE FROM cfwidget");
        Assert.Contains("<option value=\"standard.png\">standard.png</option>", Get("WidgetActions.aspx?act=new"));
        var session = site.Session();
        // The answer row starts with an HTML-escaped img tag for the chosen icon, then 'custom',
        // the title and the content, and ends with the new ID.
        string first = Site.Post(session, "WidgetActions.aspx?act=new", ("title", "Disks"), ("category", "standard.png"), ("content", "disks")).Content.ReadAsStringAsync().Result;
        Assert.StartsWith("{\"Error\":false,\"Emsg\":\"\",\"AddedRows\":[[\"\\u003cimg src=\\\"/icons/standard.png\\\" /\\u003e\",\"custom\",\"Disks\",\"disks\",", first);
        Assert.EndsWith("\"1000\"]],\"Columns\":[]}", first);
        Site.Post(session, "WidgetActions.aspx?act=new", ("title", "Printers"), ("category", "standard.png"), ("content", "printers"));
        // update renames widget 1001 to Toner and sets its content from elementId with the custom_
        // prefix, answering the widget ID.
        Assert.Equal("{\"Error\":false,\"Emsg\":\"\",\"AddedRows\":[[\"1001\"]],\"Columns\":[]}", Get("WidgetActions.aspx?act=update&softwareId=5&widgetId=1001&elementId=toner&title=Toner"));
        // Content is stored as custom_ plus the posted text, and the type as cf_ plus the chosen
        // icon file name.
        Assert.Equal("1000|Disks|custom_disks|cf_standard.png 1001|Toner|custom_toner|cf_standard.png", site.Sql("SELECT group_concat(id || '|' || title || '|' || content || '|' || type, ' ') FROM cfwidget"));
        // An update that carries only widgetId answers Error true.
        Assert.StartsWith("{\"Error\":true,", Get("WidgetActions.aspx?act=update&widgetId=1001"));
        site.Sql("INSERT INTO cfwidget (id, title, type) VALUES (1, 'Standard', 'cf_standard')");
        // The list page shows row 1 in the standardWidgets table and the custom rows with their
        // icon image.
        string list = Get("Widgets.aspx");
        Assert.Contains("<table id=\"standardWidgets\"><tr><td>1</td><td>Standard</td><td></td><td>cf_standard</td><td></td><td></td></tr></table>", list);
        Assert.Contains("<td>1001</td><td>Toner</td><td>custom_toner</td><td>cf_standard.png</td>", list);
        Assert.Contains("<img src=\"icons/standard.png\" alt=\"standard.png\" />", list);
    }

    [Fact]
    public void ASoftwaresWidgetSettingsAreCopiedResetAndClearedPerCategory()
    {
        // Widgets 2001 and 2002 belong to user 7 and 2003 to user 8. All three have settings for
        // software 20 and one datamodel row each.
        site.Sql("INSERT INTO cfwidget (id, type, userId) VALUES (2001, 'cf_disk', 7), (2002, 'cf_net', 7), (2003, 'cf_disk', 8);" +
                 "INSERT INTO cfwidget_settings VALUES (2001, 20), (2002, 20), (2003, 20);" +
                 "INSERT INTO dashboard_datamodel VALUES (1, 2001), (2, 2002), (3, 2003)");
        // Local helper that lists widgetid:datamodelID pairs for software 20, ordered by widget
        // ID.
        string Settings() => site.Sql("SELECT group_concat(widgetid || ':' || datamodelID, ' ') FROM (SELECT * FROM dashboard_widgetsettings WHERE softwareid = 20 ORDER BY widgetid)");
        // duplicate copies only user 7's widgets together with their datamodels.
        Get("WidgetActions.aspx?act=duplicate&usid=7&softwareId=20");
        Assert.Equal("2001:1 2002:2", Settings());
        // settingUpdate with category disk removes the cf_disk entry and keeps the cf_net one.
        Get("WidgetActions.aspx?act=settingUpdate&softwareId=20&category=disk");
        Assert.Equal("2002:2", Settings());
        // reset removes every entry for the software; without softwareId the page fails with a
        // null-argument message.
        Get("WidgetActions.aspx?act=reset&softwareId=20");
        Assert.Equal("", Settings());
        AssertError(site.Session().GetAsync("WidgetActions.aspx?act=reset").Result, "Value cannot be null.");
    }

    [Fact]
    public void DashboardPagesAreAddedRenamedListedAndDeleted()
    {
        // Both tables are emptied so the first added page gets ID 1.
        site.Sql("DELETE FROM DashPages; DELETE FROM TabPagesDash");
        var session = site.Session();
        // Without doaction the page answers a blank body.
        Assert.Equal("", Get("Dashboardactions.aspx").Trim());
        // newitemdash takes the name and URL in data1 and data2. The answer row holds an open
        // link, the ID, the name, the URL and an edit link, with HTML characters escaped.
        string added = Site.Post(session, "Dashboardactions.aspx?doaction=newitemdash&data1=Servers&data2=servers.aspx").Content.ReadAsStringAsync().Result;
        Assert.Equal("{\"Error\":false,\"Emsg\":\"\",\"AddedRows\":[[\"\\u003ca href=\\u0027/dashboard/servers.aspx\\u0027\\u003eopen\\u003c/a\\u003e\",\"1\",\"Servers\",\"servers.aspx\",\"\\u003ca class=\\u0027edit\\u0027 href=\\u0027/dashboard.aspx?edit=1\\u0027\\u003e\\u003cimg src=\\u0027/images/edit.png\\u0027 /\\u003e\\u003c/a\\u003e\"]],\"Columns\":[]}", added);
        string id = site.Sql("SELECT DPid FROM DashPages WHERE DPName = 'Servers'");
        // saveitemdash renames the page from namepage and urlpage and answers data2 back.
        Assert.Equal("{\"Error\":false,\"Emsg\":\"\",\"AddedRows\":[[\"x\"]],\"Columns\":[]}", Get("Dashboardactions.aspx?doaction=saveitemdash&data1=" + id + "&namepage=Hosts&urlpage=hosts.aspx&data2=x"));
        // Page 3 is seeded at position 2. Tab rows 1 and 2 belong to the new page and 3 and 4 to
        // page 3, and dddash holds two report items.
        site.Sql("INSERT INTO DashPages (DPid, DPName, pageUrl, DPPosition) VALUES (3, 'Fixed', 'f.aspx', 2); INSERT INTO TabPagesDash (TPDid, DPid) VALUES (1, " + id + "), (2, " + id + "), (3, 3), (4, 3);" +
                 "INSERT INTO dddash (dashitemid, name) VALUES (101, 'Disks'), (102, 'Printers')");
        // The list shows the renamed page at position 1.
        Assert.Contains("<td>" + id + "</td><td>Hosts</td><td>hosts.aspx</td><td>1</td>", Get("dashboard.aspx"));
        Get("Dashboardactions.aspx?doaction=delitemdash&data1=" + id);
        Get("Dashboardactions.aspx?doaction=deltabdash&tabid=3");
        // Deleting the page removed its tab rows 1 and 2, and deltabdash removed tab row 3 only,
        // so row 4 is left.
        Assert.Equal("4", site.Sql("SELECT group_concat(TPDid) FROM TabPagesDash"));
        Assert.Equal("3", site.Sql("SELECT group_concat(DPid) FROM DashPages"));
        // Page 3 refuses deletion with its own message.
        AssertError(site.Session().GetAsync("Dashboardactions.aspx?doaction=delitemdash&data1=3").Result, "This page cannot be deleted");
        // saveitemdashpos4 with data1=101 leaves only item 102 in the Reportpages list.
        Get("Dashboardactions.aspx?doaction=saveitemdashpos4&data1=101");
        Assert.Contains("<table id=\"Reportpages\"><tr><td>102</td><td>Printers</td></tr></table>", Get("dashboard.aspx"));
    }

    [Fact]
    public void CustomScanActionsShowHostsAndStoreRuleValues()
    {
        // Project 110 starts with SkipBoot off and two rules; rule 113 is a separate WS rule.
        site.Sql("INSERT INTO ConfigScanProject (CSFid, SkipBoot) VALUES (110, 0); INSERT INTO ConfigScanRuleRe (CSRid, keyword, csid) VALUES (111, 'disk', 110), (112, 'cpu', 110); INSERT INTO ConfigScanRuleWS (CSRWSid, keyword) VALUES (113, 'svc')");
        Get("Dashboardactions.aspx?doaction=skipboot&data1=110&data2=true");
        // skipboot stores the flag from data2, which the getH1D list shows as True.
        Assert.Contains("<tr><td>110</td><td>True</td></tr>", Get("Dashboardactions.aspx?doaction=getH1D"));
        // getH2D lists the rules of the project given in data1.
        Assert.Contains("<table id=\"results\"><tr><td>111</td><td>disk</td></tr><tr><td>112</td><td>cpu</td></tr></table>", Get("Dashboardactions.aspx?doaction=getH2D&data1=110"));
        // getwsexceptionsrules takes the number before the underscore as the rule ID; a 'rule'
        // prefix fails to parse and answers Error true with the parse message.
        Assert.Equal("{\"Error\":false,\"Emsg\":\"\",\"AddedRows\":[[\"113\",\"svc\"]],\"Columns\":[]}", Get("Dashboardactions.aspx?doaction=getwsexceptionsrules&data1=113_1"));
        Assert.StartsWith("{\"Error\":true,\"Emsg\":\"Input string was not in a correct format.\"", Get("Dashboardactions.aspx?doaction=getwsexceptionsrules&data1=rule113_1"));
        site.Sql("DELETE FROM ConfigScanRuleRVal");
        // getrulevalues stores one row per posted value, with the value as csrid, a running number
        // from 1 as rval and no operator, and lists them as "n : value<br>".
        string listed = site.Session().PostAsync("Dashboardactions.aspx?doaction=getrulevalues&data1=rule110_2", new FormUrlEncodedContent(new Dictionary<string, string> { ["a"] = "111", ["b"] = "112" })).Result.Content.ReadAsStringAsync().Result;
        Assert.Equal("1 : 111<br>2 : 112<br>", listed.Trim());
        // geth1d, lowercase unlike the getH1D list action, reads 110 and 2 from data and the rule
        // IDs from a JSON array. It stores csrid 112 with rval 110 and roperator 2, and answers
        // [new row ID, keyword].
        string added = Site.Post(site.Session(), "Dashboardactions.aspx?doaction=geth1d", ("data", "rule110_2"), ("values", "[\"112\"]")).Content.ReadAsStringAsync().Result;
        Assert.Equal("[[\"" + site.Sql("SELECT MAX(CSRVid) FROM ConfigScanRuleRVal") + "\",\"cpu\"]]", added.Trim());
        Assert.Equal("111|1| 112|2| 112|110|2", site.Sql("SELECT group_concat(csrid || '|' || rval || '|' || IFNULL(roperator, ''), ' ') FROM ConfigScanRuleRVal"));
    }
}
