/*
 * Checks the report pages over HTTP. Rows are seeded with site.Sql, pages are fetched through
 * fresh sessions, and the results are read back with site.Sql, which returns the selected columns
 * joined by '|'. The pages covered are the trends and change-log reports, stored statements run
 * from the objects table, report totals kept in newqueries, the query builder that saves into
 * query and report, and the export pages. Names such as pardom, totdom or LSexisting keep each
 * test's rows apart from rows other tests leave in the shared database.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

[Collection("site")]
public class ReportTests
{
    readonly Site site;
    public ReportTests(Site site) { this.site = site; }

    /// <summary>
    /// Each call opens a new session, so no cookies carry over between fetches.
    /// </summary>
    string Get(string url) { return site.Session().GetStringAsync(url).Result; }

    [Fact]
    public void TrendsCountTheChangesOfEachDayAndType()
    {
        // Two changes fall on 2025-11-03 at different hours and one on 2025-11-04, so the counts
        // expect grouping by day only: 2 and 1.
        site.Sql("INSERT INTO tblChangeLog (AssetID, ChangeType, Description, Changed) VALUES (1, 'TrendTest', 'a', '2025-11-03 08:00:00'), (2, 'TrendTest', 'b', '2025-11-03 17:00:00'), (3, 'TrendTest', 'c', '2025-11-04 09:00:00')");
        string page = Get("Report.aspx?id=trends");
        Assert.Contains("<h2 id=\"title\">Trends</h2>", page);
        Assert.Contains("<td>2025-11-03</td><td>TrendTest</td><td>2</td>", page);
        Assert.Contains("<td>2025-11-04</td><td>TrendTest</td><td>1</td>", page);
        Assert.DoesNotContain("id=\"editreport\"", page);
    }

    [Fact]
    public void TheChangeLogShowsOneTypeWithTheMenuOfTypesAndLinksBackToItself()
    {
        site.Sql("INSERT INTO tblAssets (AssetID, AssetName, Domain, IPAddress) VALUES (501, 'log-pc', 'logdom', '10.5.0.1');" +
                 "INSERT INTO tblChangeLog (AssetID, ChangeType, Description, Changed) VALUES (501, 'AssetChange', 'Memory added', '2025-10-01 10:00:00'), (501, 'LogOther', 'Other change', '2025-10-02 10:00:00')");
        var session = site.Session();
        string page = session.GetStringAsync("Report.aspx?id=changelog").Result;
        // No changetype is given, yet the title names AssetChange, so that type is the default.
        // The apostrophes arrive HTML-encoded as &#39;.
        Assert.Contains("<h2 id=\"title\">Change log for &#39;AssetChange&#39; report</h2>", page);
        // The pattern allows exactly one link before the closing tag, so LogOther and TrendTest do
        // not get menu entries. The count is left open because other tests may also log
        // AssetChange rows.
        Assert.Matches("<div id=\"changetypes\"><a href=\"Report.aspx\\?id=changelog&amp;changetype=AssetChange\">AssetChange \\(\\d+\\)</a> </div>", page);
        // Whitespace is collapsed to single spaces so that the pattern can span rows. The
        // IPAddress column comes before AssetID.
        Assert.Matches("<th scope=\"col\">IPAddress</th><th scope=\"col\">AssetID</th>.*<td>10.5.0.1</td><td>501</td><td>log-pc</td><td>Memory added</td>", Regex.Replace(page, "\\s+", " "));
        Assert.DoesNotContain("Other change", page);
        Assert.Contains("data-assetid=\"True\"", page);
        // The href is HTML-decoded, turning &amp; back into &, so that it can be requested as a
        // URL.
        string link = WebUtility.HtmlDecode(Regex.Match(page, "id=\"reportlink\" href=\"([^\"]+)\"").Groups[1].Value);
        // The link keeps id and changetype first and carries further parameters after them.
        Assert.StartsWith("Report.aspx?id=changelog&changetype=AssetChange&", link);
        var response = session.GetAsync(link).Result;
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Contains("Memory added", response.Content.ReadAsStringAsync().Result);
    }

    [Fact]
    public void AChangeTypeWithoutItsStatementAnswersTheErrorPage()
    {
        var response = site.Session().GetAsync("Report.aspx?id=changelog&changetype=NoSuchType").Result;
        // A type with no GetChangeLog_<type> object in the database answers 500, and the error
        // page quotes the failure.
        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Contains("The error that caused this bug: \"Could not execute this statement because the object GetChangeLog_NoSuchType", response.Content.ReadAsStringAsync().Result);
    }

    [Fact]
    public void ANamedObjectRunsWithTheQueryStringParametersAndStoresItsRowCount()
    {
        // The stored statement takes @domain as a parameter. Its newqueries row starts with a NULL
        // total.
        site.Sql("INSERT INTO tblAssets (AssetName, Domain, IPAddress) VALUES ('p1', 'pardom', '10.6.0.1'), ('p2', 'pardom', '10.6.0.2'), ('p3', 'otherdom', '10.6.0.3');" +
                 "INSERT INTO objects VALUES ('rptByDomain', 'SELECT AssetID, AssetName, ''Windows'' AS OS, ''64-bit'' AS OSArchitecture, IPAddress FROM tblAssets WHERE Domain = @domain ORDER BY AssetName');" +
                 "INSERT INTO newqueries (id, total) VALUES ('rptByDomain', NULL)");
        // Query-string keys starting with @ are passed to the statement, and reportname becomes
        // the title. %2F decodes to '/', and @site is sent although the statement never uses it.
        string page = Get("Report.aspx?id=rptByDomain&reportname=Assets+by+domain&@domain=pardom&@site=a%2Fb");
        Assert.Contains("<h2 id=\"title\">Assets by domain</h2>", page);
        // data-count is 2, one row each for p1 and p2. data-params joins each name to its value
        // with '/' and separates the pairs with '\'. The value a/b comes back re-encoded in lower
        // case as a%2fb.
        Assert.Contains("data-count=\"2\" data-assetid=\"True\" data-state=\"False\" data-params=\"@domain/pardom\\@site/a%2fb\"", page);
        // Column order and headings differ from the statement: IPAddress is first, OS is shown as
        // OperatingSystem and OSArchitecture as Architecture.
        Assert.Matches("<th scope=\"col\">IPAddress</th><th scope=\"col\">AssetID</th><th scope=\"col\">AssetName</th><th scope=\"col\">OperatingSystem</th><th scope=\"col\">Architecture</th>", page);
        Assert.Contains("<td>10.6.0.2</td>", page);
        Assert.DoesNotContain("10.6.0.3", page);
        Assert.DoesNotContain("id=\"editreport\"", page);
        // Running the report stores its row count as the total.
        Assert.Equal("2", site.Sql("SELECT total FROM newqueries WHERE id = 'rptByDomain'"));
    }

    [Theory]
    [InlineData("Report.aspx?id=rptMissing", "Could not execute this statement because the object rptMissing")]
    [InlineData("Report.aspx?id=rptBroken", "no such column: NoColumn")]
    public void AnUnknownOrFailingObjectShowsItsErrorMessage(string url, string error)
    {
        // The theory runs twice against the same database, so INSERT OR IGNORE keeps the second
        // run from failing on a duplicate row.
        site.Sql("INSERT OR IGNORE INTO objects VALUES ('rptBroken', 'SELECT NoColumn FROM tblAssets')");
        string page = Get(url);
        // The text before the message is left open, and only the message itself is matched.
        Assert.Matches("<div id=\"errormessage\">[^<]*" + error, page);
        Assert.Contains("data-count=\"0\"", page);
    }

    [Fact]
    public void AReportPageWithoutAnIdShowsNoRows()
    {
        Assert.Contains("data-count=\"0\"", Get("Report.aspx"));
    }

    [Fact]
    public void TheReportEditorSendsTheFreeEditionBackToTheReportSetup()
    {
        var response = site.Session().GetAsync("EditReport.aspx?ReportID=adhoc_adp1&ReportTitle=T").Result;
        Assert.Equal(HttpStatusCode.Found, response.StatusCode);
        Assert.Equal("/ReportSetup.aspx", response.Headers.Location.OriginalString);
    }

    [Fact]
    public void TheTotalOfAReportIsCountedAndStored()
    {
        site.Sql("INSERT INTO tblAssets (AssetName, Domain) VALUES ('t1', 'totdom'), ('t2', 'totdom'), ('t3', 'totdom');" +
                 "INSERT INTO objects VALUES ('rptTotal', 'SELECT AssetName FROM tblAssets WHERE Domain = ''totdom''');" +
                 "INSERT INTO newqueries (id, total) VALUES ('rptTotal', NULL)");
        var response = site.Session().GetAsync("TotalReport.aspx?idtotal=rptTotal").Result;
        Assert.Equal("application/json", response.Content.Headers.ContentType.MediaType);
        // Status carries the row count, here the three totdom assets, and the same count is
        // written to newqueries.
        Assert.Equal("{\"Status\":3}", response.Content.ReadAsStringAsync().Result);
        Assert.Equal("3", site.Sql("SELECT total FROM newqueries WHERE id = 'rptTotal'"));
        // An id with no stored statement answers Status -1.
        Assert.Equal("{\"Status\":-1}", Get("TotalReport.aspx?idtotal=rptNoSuchTotal"));
    }

    [Fact]
    public void WithScheduledReportsARecentTotalIsTakenFromTheStoreAndAnOldOneRecounted()
    {
        // Rows in Sys_ScheduledReports make the page use stored totals. rptCached was modified
        // just now, so its stored 42 is returned. rptStale is three minutes old, so it is
        // recounted, and WHERE 1 = 0 gives 0.
        site.Sql("INSERT INTO Sys_ScheduledReports (id, Status) VALUES (900, 1), (901, 2);" +
                 "INSERT INTO objects VALUES ('rptCached', 'SELECT AssetID FROM tblAssets WHERE 1 = 0');" +
                 "INSERT INTO objects VALUES ('rptStale', 'SELECT AssetID FROM tblAssets WHERE 1 = 0');" +
                 "INSERT INTO newqueries (id, total, modified) VALUES ('rptCached', 42, datetime('now', 'localtime')), ('rptStale', 42, datetime('now', 'localtime', '-3 minutes'))");
        try
        {
            var session = site.Session();
            Assert.Equal("{\"Status\":42}", session.GetStringAsync("TotalReport.aspx?idtotal=rptCached").Result);
            Assert.Equal("{\"Status\":0}", session.GetStringAsync("TotalReport.aspx?idtotal=rptStale").Result);
        }
        finally { site.Sql("DELETE FROM Sys_ScheduledReports WHERE id IN (900, 901)"); }
    }

    [Fact]
    public void AReportTotalIsReset()
    {
        site.Sql("INSERT INTO newqueries (id, total, modified) VALUES ('rptReset', 12, '2025-01-01 00:00:00')");
        // The totalname parameter resets a total instead of counting it.
        var response = site.Session().GetAsync("TotalReport.aspx?totalname=rptReset").Result;
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // The result is "|" only when both total and modified are NULL, because IFNULL turns each
        // NULL into an empty string.
        Assert.Equal("|", site.Sql("SELECT IFNULL(total, '') || '|' || IFNULL(modified, '') FROM newqueries WHERE id = 'rptReset'"));
    }

    static string Builder(string page)
    {
        // Reads the SQL shown in the builder's textarea and decodes its HTML entities. It returns
        // "" when no textarea matches.
        return WebUtility.HtmlDecode(Regex.Match(page, "<textarea id=\"QueryBuilderControl1\"[^>]*>([^<]*)</textarea>").Groups[1].Value);
    }

    [Fact]
    public void ANewQueryIsSavedWithARowLimitAndOpensInTheSqlView()
    {
        var response = Site.PostBack(site.Session(), "QuerybuilderReport.aspx", ("QueryBuilderControl1", "SELECT AssetName FROM tblAssets"), ("queryTitle", "New query"), ("save", "Save"));
        Assert.Equal(HttpStatusCode.Found, response.StatusCode);
        // A new query gets the name LS followed by 32 lowercase hex digits, and saving redirects
        // to its SQL view.
        string name = Regex.Match(response.Headers.Location.OriginalString, "^/query/sqlview.aspx\\?queryname=(LS[0-9a-f]{32})$").Groups[1].Value;
        Assert.NotEmpty(name);
        // Saving inserts TOP 50000 after SELECT, stores the type as sql and uses the query's own
        // name as its rptgroup.
        Assert.Equal("SELECT TOP 50000 AssetName FROM tblAssets|sql|" + name, site.Sql("SELECT queryvalue, type, rptgroup FROM query WHERE queryname = '" + name + "'"));
        // Without a login the report is owned by Anonymous. The 1 shows that lastrun was set.
        Assert.Equal("New query|Anonymous|1", site.Sql("SELECT reptitle, username, lastrun IS NOT NULL FROM report WHERE report = '" + name + "'"));
    }

    [Fact]
    public void AnExistingQueryOpensWithItsSqlAndIsSavedInPlace()
    {
        site.Sql("INSERT INTO query (queryname, queryvalue, rptgroup, type) VALUES ('LSexisting', 'SELECT TOP 5 AssetID FROM tblAssets', 'LSexisting', 'sql')");
        var session = site.Session();
        string sql = Builder(session.GetStringAsync("QuerybuilderReport.aspx?queryname=LSexisting").Result);
        Assert.Equal("SELECT TOP 5 AssetID FROM tblAssets", sql);
        var response = Site.PostBack(session, "QuerybuilderReport.aspx?queryname=LSexisting", ("QueryBuilderControl1", sql), ("queryTitle", "Kept"), ("save", "Save"));
        // Saving an existing query redirects to its custom report, with the title passed along.
        Assert.Equal("/query/custom_report.aspx?queryname=LSexisting&queryTitle=Kept", response.Headers.Location.OriginalString);
        // A count of 1 shows the row was updated rather than duplicated. The existing TOP 5 is
        // kept and no TOP 50000 is added.
        Assert.Equal("1|SELECT TOP 5 AssetID FROM tblAssets", site.Sql("SELECT COUNT(*), MAX(queryvalue) FROM query WHERE queryname = 'LSexisting'"));
    }

    [Fact]
    public void AQueryIsSavedAndRunInTheDefaultViews()
    {
        var response = Site.PostBack(site.Session(), "QuerybuilderReport.aspx", ("QueryBuilderControl1", "SELECT DISTINCT Domain FROM tblAssets"), ("queryTitle", "Run me"), ("execute", "Run"));
        string name = Regex.Match(response.Headers.Location.OriginalString, "^/admin/default_views.aspx\\?queryname=(LS[0-9a-f]{32})$").Groups[1].Value;
        Assert.NotEmpty(name);
        // With DISTINCT, the limit goes after it: SELECT DISTINCT TOP 50000.
        Assert.Equal("SELECT DISTINCT TOP 50000 Domain FROM tblAssets|Run me", site.Sql("SELECT queryvalue, reptitle FROM query JOIN report ON report = queryname WHERE queryname = '" + name + "'"));
    }

    [Fact]
    public void ASavedQueryForAnAssetStaysOnThePageWithItsResult()
    {
        site.Sql("INSERT INTO query (queryname, queryvalue, rptgroup, type) VALUES ('LSasset', 'SELECT 1', 'LSasset', 'sql')");
        // With an assetid in the URL, saving answers 200 with the page instead of redirecting.
        var response = Site.PostBack(site.Session(), "QuerybuilderReport.aspx?queryname=LSasset&assetid=7", ("QueryBuilderControl1", "SELECT AssetName FROM tblAssets"), ("queryTitle", "Asset query"), ("save", "Save"));
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // The page script receives the run's end time and the user's display name.
        Assert.Matches("var query_result = \\{ end_time : \"[^\"]+\", displayname : \"Anonymous\" \\}", response.Content.ReadAsStringAsync().Result);
        Assert.Equal("SELECT TOP 50000 AssetName FROM tblAssets", site.Sql("SELECT queryvalue FROM query WHERE queryname = 'LSasset'"));
    }

    [Theory]
    [InlineData("SELECT AssetName FROM tblAssets", "", "You haven&#39;t entered a title for this report")]
    [InlineData("SELECT NoColumn FROM tblAssets", "Bad query", "no such column: NoColumn")]
    public void AQueryWithoutTitleOrWithBadSqlIsNotSavedAndSaysWhy(string sql, string title, string error)
    {
        // Counting before and after shows that the failed save added no row.
        string before = site.Sql("SELECT COUNT(*) FROM query");
        var response = Site.PostBack(site.Session(), "QuerybuilderReport.aspx", ("QueryBuilderControl1", sql), ("queryTitle", title), ("save", "Save"));
        string page = response.Content.ReadAsStringAsync().Result;
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Matches("<div id=\"currenterror\">[^<]*" + error, page);
        // The error is also handed to the page script.
        Assert.Contains("error : \"", page);
        Assert.Equal(before, site.Sql("SELECT COUNT(*) FROM query"));
    }

    [Theory]
    [InlineData("SELEC AssetName", "[^<]*near &quot;SELEC&quot;: syntax error")]
    [InlineData("", "You will not be able to save the query with an empty field list")]
    [InlineData("SELECT AssetName FROM tblAssets", "</div>")]
    public void TheSqlIsCheckedWhenItChanges(string sql, string pattern)
    {
        // The three theory cases share this row, so INSERT OR IGNORE avoids a duplicate. Posting
        // only the SQL field, with no save or execute button, triggers the check.
        site.Sql("INSERT OR IGNORE INTO query (queryname, queryvalue) VALUES ('LSlivecheck', 'SELECT 1')");
        string page = Site.PostBack(site.Session(), "QuerybuilderReport.aspx?queryname=LSlivecheck", ("QueryBuilderControl1", sql)).Content.ReadAsStringAsync().Result;
        // A misspelt keyword shows the database's syntax error, an empty field shows a warning,
        // and valid SQL leaves the status bar empty so that </div> follows at once.
        Assert.Matches("<div id=\"StatusBar1\">" + pattern, page);
    }

    [Theory]
    [InlineData("Export.aspx")]
    [InlineData("ExportLicense.aspx")]
    public void TheExportsStopAtTheirHiddenSessionKey(string url)
    {
        // A fresh session gets 500 from both pages, and the error page quotes a null-reference
        // message.
        var response = site.Session().GetAsync(url).Result;
        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Contains("The error that caused this bug: \"Object reference not set to an instance of an object", response.Content.ReadAsStringAsync().Result);
    }
}
