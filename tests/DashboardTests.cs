/*
 * Exercises the tabbed dashboard page. It covers creating preferences on a first visit, placing
 * widgets into template columns, reflowing them after a template change on postback, a one-time
 * redirect while actions are suppressed, and the error page for bad tabs or an outdated database.
 * Global rows changed by a test are put back in finally blocks.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

[Collection("site")]
public class DashboardTests
{
    readonly Site site;
    public DashboardTests(Site site) { this.site = site; }

    /// <summary>
    /// Visits tab 1 so the anonymous user's preferences row exists, then returns its PageID.
    /// Inserted tabs use this value as UserID so that they belong to the current user.
    /// </summary>
    int PageId()
    {
        site.Session().GetStringAsync("Default.aspx?id=1").Wait();
        return int.Parse(site.Sql("SELECT PageID FROM uws_preferences WHERE UserLogin = 'Anonymous\\Anonymous'"));
    }

    [Fact]
    public void FirstVisitGetsPreferencesThatLaterSessionsKeep()
    {
        // Two separate session objects visit the page, yet only one preferences row results, and
        // its PageID equals its own id.
        foreach (var session in new[] { site.Session(), site.Session() })
            Assert.Contains("/Overview - Dashboard", session.GetStringAsync("Default.aspx").Result);
        Assert.Equal("1|1|dd/MM/yyyy", site.Sql("SELECT COUNT(*), MIN(PageID = id), MIN(DateFormat) FROM uws_preferences"));
        // The first visit also created three chart preferences for index page 1 and seven rows in
        // uws_preferences_pref_lnk_Ralvorix.
        Assert.Equal("3", site.Sql("SELECT COUNT(*) FROM uws_preferences_pref_charts WHERE prefid IN (SELECT id FROM uws_Pages WHERE IndexPageID = 1)"));
        Assert.Equal("7", site.Sql("SELECT COUNT(*) FROM uws_preferences_pref_lnk_Ralvorix"));
    }

    [Fact]
    public void ShowsATabWithItsWidgetsInTheTemplateColumns()
    {
        string page = site.Session().GetStringAsync("Default.aspx?id=1").Result;
        // The three-column template renders widths of 33, 33 and 34 percent, holding widgets 101,
        // 102 and 103 in that order, with no fourth column.
        Assert.Matches("firstCol\"[^>]*width:33%.*id=\"101\".*dblCol1\"[^>]*width:33%.*id=\"102\".*dblCol2\"[^>]*width:34%.*id=\"103\"", page);
        Assert.DoesNotContain("dblCol3", page);
        Assert.Contains("title=\"Click to maximize widget\"", page);
        Assert.Contains("HideLoader('OneReport.aspx', 103, false);Ajax_Request(103, true );", page);
    }

    [Fact]
    public void ATemplateChangeOnPostBackReflowsTheWidgets()
    {
        int pageId = PageId();
        // Tab 30 starts with template 8 and four Chart widgets in row 1 at positions 1 to 4.
        site.Sql("INSERT INTO Events_Pagename (Pagename_ID, Name, Template, UserID) VALUES (30, 'Reflow', 8, " + pageId + ");" +
                 "INSERT INTO Events_Accounts (Account_ID, AccountName, Tab_ID, Row, Position) VALUES (31, 301, 30, 1, 1), (32, 302, 30, 1, 2), (33, 303, 30, 1, 3), (34, 304, 30, 1, 4);" +
                 "INSERT INTO Events_Modules (Account_ID, ModuleName, ModuleClass) VALUES (31, 'Chart.aspx', 'Chart'), (32, 'Chart.aspx', 'Chart'), (33, 'Chart.aspx', 'Chart'), (34, 'Chart.aspx', 'Chart');");
        // Choosing template 3 gives two columns of 35 and 65 percent. The widgets fill positions 1
        // and 2 row by row, so 31 to 34 become 1|1, 1|2, 2|1 and 2|2, which puts 301 and 303 in
        // the first column.
        var response = Site.PostBack(site.Session(), "Default.aspx?id=30", ("__EVENTTARGET", "ctl00$ContentPlaceHolder1$template$2"), ("ctl00$ContentPlaceHolder1$template", "3"));
        string page = response.Content.ReadAsStringAsync().Result;
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Matches("firstCol\"[^>]*width:35%.*id=\"301\".*id=\"303\".*dblCol1\"[^>]*width:65%.*id=\"302\".*id=\"304\"", page);
        Assert.Equal("3", site.Sql("SELECT Template FROM Events_Pagename WHERE Pagename_ID = 30"));
        Assert.Equal("1|1 1|2 2|1 2|2", site.Sql("SELECT group_concat(Row || '|' || Position, ' ') FROM (SELECT * FROM Events_Accounts WHERE Tab_ID = 30 ORDER BY Account_ID)"));
    }

    [Fact]
    public void SuppressedActionsSendANewSessionToTheFirstTabOnce()
    {
        // While SuppressActions is set, a session's first request is redirected to tab 1, and the
        // same session's next request loads normally.
        site.Sql("UPDATE Events_Path SET SuppressActions = 1");
        try
        {
            var session = site.Session();
            Assert.Equal("/default.aspx?id=1", session.GetAsync("Default.aspx?id=1").Result.Headers.Location.OriginalString);
            Assert.Equal(HttpStatusCode.OK, session.GetAsync("Default.aspx?id=1").Result.StatusCode);
        }
        finally { site.Sql("UPDATE Events_Path SET SuppressActions = 0"); }
    }

    /// <summary>
    /// Tab 99 does not exist and tab 2 belongs to another user. The page HTML-encodes the
    /// apostrophe as &amp;#39;.
    /// </summary>
    [Theory]
    [InlineData("Default.aspx?id=99", "Invalid tab ID.")]
    [InlineData("Default.aspx?id=2", "You don&#39;t have permissions to view this page.")]
    public void AnUnknownOrAnotherUsersTabAnswersTheErrorPage(string url, string error)
    {
        var response = site.Session().GetAsync(url).Result;
        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Contains("The error that caused this bug: \"" + error, response.Content.ReadAsStringAsync().Result);
    }

    [Theory]
    [InlineData("dbversion = 19")]
    [InlineData("type = 2")]
    public void AnOutdatedDatabaseIsNamedOnTheErrorPage(string change)
    {
        // Either an older dbversion or a different type makes the page report an outdated database
        // instead of the tab error; finally puts back 50 and 3.
        site.Sql("UPDATE dbstruct SET " + change);
        try
        {
            string page = site.Session().GetAsync("Default.aspx?id=99").Result.Content.ReadAsStringAsync().Result;
            Assert.Contains("Please update to the latest consoleversion.", page);
        }
        finally { site.Sql("UPDATE dbstruct SET dbversion = 50, type = 3"); }
    }
}
