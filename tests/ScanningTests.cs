/*
 * Checks the scanning and configuration pages. Tests seed the shared database with site.Sql,
 * request pages or post form fields, and then compare the rendered HTML or the rows read back with
 * site.Sql, whose columns come joined by '|'. Server names such as MTH2, QUE1 or DBS3 keep each
 * test's rows apart. The update-check test resets SETTINGS in a finally block, because the licence
 * test expects updates to be False.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

[Collection("site")]
public class ScanningTests
{
    readonly Site site;
    public ScanningTests(Site site) { this.site = site; }

    /// <summary>
    /// Removing all whitespace lets one string match across tags and line breaks. It also turns
    /// "Disk space" into "Diskspace" and "&lt;option selected&gt;" into "&lt;optionselected&gt;".
    /// </summary>
    static string Flat(string page) => Regex.Replace(page, @"\s+", "");

    /// <summary>Posts the fields under their bare names, as the pages' scripts do, as a postback.</summary>
    HttpResponseMessage Post(string url, params (string, string)[] fields) => Site.Post(site.Session(), url, fields);

    /// <summary>
    /// Requires a 500 and returns the body so that the caller can check the message.
    /// </summary>
    static string Error(HttpResponseMessage response)
    {
        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        return response.Content.ReadAsStringAsync().Result;
    }

    [Fact]
    public void TheScanningMethodsOfTheChosenServerAreListed()
    {
        // Each server gets its own domain, only MTH2 gets an IP range, and the do-not-scan entry
        // has no server column at all.
        site.Sql("INSERT INTO tsysScanServers (servername, serverstate) VALUES ('MTH1', 'Running'), ('MTH2', 'Stopped');" +
                 "INSERT INTO tsysADDomains (servername, Domain) VALUES ('MTH1', 'CORPONE'), ('MTH2', 'CORPTWO');" +
                 "INSERT INTO tsysIPRangeCrawler VALUES ('MTH2', '10.2.0.1', '10.2.0.99');" +
                 "INSERT INTO tsysDonotscan VALUES ('fragile-printer');");
        string page = Flat(site.Session().GetStringAsync("ScanningMethods.aspx?scanserver=MTH2").Result);
        Assert.Contains("<optionselected>MTH2</option>", page);
        Assert.Contains("<td>MTH2</td><td>Stopped</td>", page);
        Assert.Contains("<td>CORPTWO</td>", page);
        // CORPONE belongs to MTH1, so the page shows only the chosen server's domains. The
        // do-not-scan list appears regardless of the server.
        Assert.DoesNotContain("CORPONE", page);
        Assert.Contains("<td>10.2.0.1</td><td>10.2.0.99</td>", page);
        Assert.Contains("<td>fragile-printer</td>", page);
    }

    [Fact]
    public void PickingAServerOnTheScanningMethodsPageShowsItsSettings()
    {
        var response = Post("ScanningMethods.aspx", ("scanserver", "MTH 3"));
        Assert.Equal(HttpStatusCode.Found, response.StatusCode);
        // Picking a server redirects to a GET with the name URL-encoded, the space becoming '+'.
        Assert.EndsWith("/ScanningMethods.aspx?scanserver=MTH+3", response.Headers.Location.ToString());
    }

    [Fact]
    public void TheScanQueueCountsTheJobsInProgress()
    {
        // QUE1 has one queued job in progress out of three and two connecting scans flagged 1 out
        // of three. The OTHER row must not be counted.
        site.Sql("INSERT INTO tsysScanServers (servername, serverstate) VALUES ('QUE1', 'Scanning');" +
                 "INSERT INTO tsysIPScanQueue VALUES ('QUE1', 'h1', '10.1.0.1', 'CORP', 'Up', 'In Progress'), ('QUE1', 'h2', '10.1.0.2', 'CORP', 'Up', 'Waiting'), ('QUE1', 'h3', '10.1.0.3', 'CORP', 'Up', 'Waiting');" +
                 "INSERT INTO tsysConnectingScan VALUES ('QUE1', 'c1', '10.1.0.4', 'CORP', 'Up', 'Done', 1), ('QUE1', 'c2', '10.1.0.5', 'CORP', 'Up', 'Done', 1), ('QUE1', 'c3', '10.1.0.6', 'CORP', 'Up', 'Done', 0);" +
                 "INSERT INTO tsysIPScanQueue VALUES ('OTHER', 'x', '10.9.0.1', 'CORP', 'Up', 'In Progress');");
        // The lower-case name still finds QUE1, and the header shows the stored spelling.
        string page = site.Session().GetStringAsync("ScanningQueue.aspx?scanserver=que1").Result;
        Assert.Contains("<div id=\"server\">QUE1: Scanning</div>", page);
        Assert.Contains("<div id=\"ipscanproc\">1 of 3 in progress</div>", page);
        Assert.Contains("<div id=\"windowsscanproc\">2 of 3 active</div>", page);
        Assert.Contains("<div id=\"license\">", page);
    }

    [Fact]
    public void TheServerLogShowsTheChosenOrTheFirstServer()
    {
        // 0LOG starts with a digit, so it sorts ahead of the letter-named servers other tests add.
        // It is the one shown when no server is chosen.
        site.Sql("INSERT INTO tsysScanServers (servername) VALUES ('0LOG'), ('LOG2');" +
                 "INSERT INTO tsysServerLog (servername, LogTime, Message) VALUES ('0LOG', '2026-01-01 10:00:00', 'first started'), ('LOG2', '2026-01-01 10:00:00', 'second started');");
        string chosen = site.Session().GetStringAsync("ServerLog.aspx?scanserver=LOG2").Result;
        Assert.Contains("<td>second started</td>", chosen);
        Assert.DoesNotContain("first started", chosen);
        // With no scanserver parameter, the first server's log is shown.
        Assert.Contains("<td>first started</td>", site.Session().GetStringAsync("ServerLog.aspx").Result);
    }

    [Fact]
    public void ServerOptionsAreLoadedSavedAnewReplacedAndDeleted()
    {
        var response = Post("Serveroptions.aspx?servername=OPT1", ("portnumber", "9524"), ("usewmilookups", "on"), ("key", "K-1"), ("totalips", "100"));
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // A checkbox sent as "on" is stored as 1 and one left out as 0, and every save sets
        // configchanged to 1.
        Assert.Equal("9524|1|0|K-1|100|1", site.Sql("SELECT portnumber, usewmilookups, esmtpssl, \"key\", totalips, configchanged FROM Configuration WHERE servername = 'OPT1'"));

        string page = site.Session().GetStringAsync("Serveroptions.aspx?servername=OPT1").Result;
        Assert.Contains("value=\"9524\" name=\"portnumber\"", page);
        Assert.Contains("name=\"usewmilookups\" checked=\"checked\"", page);
        Assert.DoesNotContain("name=\"esmtpssl\" checked", page);

        // The second post replaces the row. The count stays 1, and usewmilookups drops to 0
        // because it is no longer sent.
        Post("Serveroptions.aspx?servername=OPT1", ("portnumber", "9525"), ("esmtpssl", "on"), ("key", "K-2"));
        Assert.Equal("1|9525|0|1|K-2", site.Sql("SELECT COUNT(*), portnumber, usewmilookups, esmtpssl, \"key\" FROM Configuration WHERE servername = 'OPT1'"));

        // The deleteserver parameter removes that server's configuration.
        Assert.Equal(HttpStatusCode.OK, site.Session().GetAsync("Serveroptions.aspx?servername=OPT1&deleteserver=OPT1").Result.StatusCode);
        Assert.Equal("0", site.Sql("SELECT COUNT(*) FROM Configuration WHERE servername = 'OPT1'"));
    }

    [Fact]
    public void ServerOptionsThatCannotBeSavedAnswerTheDatabaseError()
    {
        string page = Error(Post("Serveroptions.aspx", ("portnumber", "1")));
        // Without a servername the insert breaks a NOT NULL constraint, and the database message
        // starts the page before any tag.
        Assert.Matches("^[^<]*NOT NULL constraint failed: Configuration.servername", page);
    }

    [Fact]
    public void EmailAlertsListTheSitesGroupsAndReportsNotDeleted()
    {
        // tblsites takes the site name and then its id. Only the report with deletechk 0 should be
        // listed.
        site.Sql("INSERT INTO tblsites VALUES ('Head office', 'ALR1'), ('Branch', 'ALR2');" +
                 "INSERT INTO tblmailgroups (reporttype, groupname, mailaddress) VALUES (1, 'helpdesk', 'help@corp.example');" +
                 "INSERT INTO tlkpcustomreports (reporttype, reportname, deletechk) VALUES (1, 'Disk space', 0), (1, 'Old report', 1);" +
                 "INSERT INTO tsysEventAlerts (Eventlog, EventCode, mailgroup) VALUES ('System', 6008, 'helpdesk');");
        string page = Flat(site.Session().GetStringAsync("EmailAlerts.aspx?site=ALR2").Result);
        // The option value is the site id and its label the site name.
        Assert.Contains("<optionvalue=\"ALR2\"selected>Branch</option>", page);
        Assert.Contains("<td>helpdesk</td><td>help@corp.example</td>", page);
        Assert.Contains("<td>Diskspace</td>", page);
        Assert.DoesNotContain("Oldreport", page);
        Assert.Contains("<td>System</td><td>6008</td>", page);
    }

    [Fact]
    public void TheUpdateCheckInTheBrowserIsTurnedOnAndOff()
    {
        // The start page needs a scanning service.
        site.Sql("INSERT INTO tsysScanServers (servername) VALUES ('UPD1');");
        try
        {
            // uptobrowser=true sets UpdateCheck to 1, and the configuration start page then shows
            // updates as True.
            Assert.Equal(HttpStatusCode.OK, site.Session().GetAsync("UpdateConfig.aspx?action=upd&uptobrowser=true").Result.StatusCode);
            Assert.Equal("1", site.Sql("SELECT UpdateCheck FROM SETTINGS"));
            Assert.Contains("<div id=\"updates\">True</div>", site.Session().GetStringAsync("ralvorix/install.aspx").Result);
            // The value must parse as a .NET Boolean, so "on" fails with a 500.
            Assert.Contains("String was not recognized as a valid Boolean.", Error(site.Session().GetAsync("UpdateConfig.aspx?action=upd&uptobrowser=on").Result));
            site.Session().GetAsync("UpdateConfig.aspx?action=upd&uptobrowser=false").Wait();
            Assert.Equal("0", site.Sql("SELECT UpdateCheck FROM SETTINGS"));
        }
        finally { site.Sql("UPDATE SETTINGS SET UpdateCheck = 0"); }
    }

    [Fact]
    public void TheDatabaseServerPageLoadsAServerAndHidesItsFtpPassword()
    {
        // DBS1 has info set and debug unset. DBS2, a second server, already has agent scanning on.
        site.Sql("INSERT INTO serverconfig (id, domain, ldapserver, info, agent_days, ftpsite, ftppass, instance) VALUES ('DBS1', 'CORP', 'ldap.corp', 1, 5, 'ftp.corp', 'c3RvcmVk', 'SQLEXPRESS');" +
                 "INSERT INTO serverconfig (id, agent) VALUES ('DBS2', 1);");
        string page = site.Session().GetStringAsync("DatabaseServer.aspx?scanserver=DBS1").Result;
        // Finds the input whose name ends in ContentPlaceHolder1$ plus the given id. It returns ""
        // when none exists, so Contains checks then fail.
        string Input(string id) => Regex.Match(page, "<input[^>]*ContentPlaceHolder1\\$" + id + "\"[^>]*>").Value;
        Assert.Contains("value=\"DBS1\"", Input("Name"));
        Assert.Contains("value=\"ldap.corp\"", Input("LdaSrv"));
        Assert.Contains("checked", Input("InfoPic"));
        Assert.Contains("value=\"SQLEXPRESS\"", Input("txt_sqlinstance"));
        Assert.DoesNotContain("checked", Input("DebugPic"));
        Assert.Contains("value=\"5\"", Input("AgentDays"));
        // The stored FTP password never reaches the page, and eight asterisks stand in its place.
        Assert.Contains("value=\"********\"", Input("FtpPass"));
        Assert.DoesNotContain("c3RvcmVk", page);
        // Another server scans with the agent already.
        Assert.Contains("disabled", Input("chkagentscan"));
        // The LoadDBOne input is rendered with the hidden class.
        Assert.Contains("class=\"hidden\"", Input("LoadDBOne"));
    }

    [Fact]
    public void SavingADatabaseServerKeepsOrEncryptsTheFtpPassword()
    {
        site.Sql("INSERT INTO serverconfig (id, ftppass) VALUES ('DBS3', 'c3RvcmVk');");
        var fields = new List<(string, string)> { ("Name", "DBS3"), ("ErrorPic", "true"), ("Domain", "LAB"), ("txt_sqlinstance", "SQL2"), ("show_warning", "true"),
            ("chkagentscan", "true"), ("AgentDays", "7"), ("Ftp", "ftp.lab"), ("FtpPass", "********") };
        Assert.Equal(HttpStatusCode.OK, Post("DatabaseServer.aspx", fields.ToArray()).StatusCode);
        // The asterisks leave the stored password unchanged. ErrorPic sets error to 1, the absent
        // InfoPic leaves info 0, and show_warning is stored as the text true.
        Assert.Equal("1|0|LAB|SQL2|true|1|7|ftp.lab|c3RvcmVk", site.Sql("SELECT error, info, domain, instance, showwarn, agent, agent_days, ftpsite, ftppass FROM serverconfig WHERE id = 'DBS3'"));

        // Replaces only the last field, FtpPass, with a new plain password.
        fields[fields.Count - 1] = ("FtpPass", "s3cret");
        Post("DatabaseServer.aspx", fields.ToArray());
        string stored = site.Sql("SELECT ftppass FROM serverconfig WHERE id = 'DBS3'");
        Assert.NotEqual("c3RvcmVk", stored);
        // The stored value changes, is valid base64 and does not contain the plain password once
        // decoded.
        Assert.DoesNotContain("s3cret", System.Text.Encoding.ASCII.GetString(Convert.FromBase64String(stored)));
    }

    [Fact]
    public void ADatabaseServerThatCannotBeSavedAnswersTheDatabaseError()
    {
        site.Sql("INSERT INTO serverconfig (id) VALUES ('DBS4');");
        // The post omits txt_sqlinstance, and the save fails on serverconfig's instance column.
        string page = Error(Post("DatabaseServer.aspx", ("Name", "DBS4"), ("show_warning", "false")));
        Assert.Matches("^[^<]*NOT NULL constraint failed: serverconfig.instance", page);
    }

    [Fact]
    public void DatabaseOptionsCountTheRowsOfEachTableMostFirst()
    {
        site.Sql("INSERT INTO tsysWorkgroups VALUES ('CNT', 'W1'), ('CNT', 'W2');");
        string page = Flat(site.Session().GetStringAsync("Databaseoptions.aspx?datasource=sqldb").Result);
        // The shown count for tsysWorkgroups must equal the live count, which includes the two
        // rows just added.
        Assert.Contains("<tr><td>tsysWorkgroups</td><td>" + site.Sql("SELECT COUNT(*) FROM tsysWorkgroups") + "</td></tr>", page);
        // Collects every name-and-count row in page order, which the next line requires to be
        // descending.
        var counts = Regex.Matches(page, "<td>\\w+</td><td>(\\d+)</td>").Select(m => long.Parse(m.Groups[1].Value)).ToList();
        Assert.Equal(counts.OrderByDescending(c => c), counts);
    }

    [Fact]
    public void ADatabaseScriptRunsBatchBetweenGoLinesAndReportsEach()
    {
        var response = site.Session().PostAsync("Databaseoptions.aspx", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["datasource"] = "sqldbce",
            ["sqlstring"] = "INSERT INTO tsysADSites VALUES ('SCR', 'Amsterdam')\n  go  \nINSERT INTO nosuchtable VALUES (1)\nGO\nUPDATE tsysADSites\nSET Site = 'Utrecht' WHERE Site = 'Amsterdam'",
        })).Result;
        string page = response.Content.ReadAsStringAsync().Result.Replace("\r", "");
        // Each batch reports on its own line in order, and the failure of the second does not stop
        // the third. Carriage returns are removed so that line endings don't matter.
        Assert.Matches("^Command success.<br>Error in command: [^<]*no such table: nosuchtable<br>Command success.<br><", page);
        Assert.Equal("Utrecht", site.Sql("SELECT Site FROM tsysADSites WHERE servername = 'SCR'"));
        Assert.Equal(HttpStatusCode.OK, site.Session().GetAsync("Databaseoptions.aspx?datasource=sqldbce").Result.StatusCode);
    }

    [Fact]
    public void TheConfigurationStartPageShowsLicenceVersionsAndUpdateFlag()
    {
        // The future timestamps put these servers ahead of others, and the version shown is that
        // of the most recent one, VER1.
        site.Sql("INSERT INTO tsysScanServers (servername, TimeStampServerState, Version) VALUES ('VER1', '2099-01-01 00:00:00', '5.0.77'), ('VER0', '2098-01-01 00:00:00', '4.0.1');");
        string page = site.Session().GetStringAsync("ralvorix/install.aspx").Result;
        Assert.Contains("<div id=\"serviceversion\">5.0.77</div>", page);
        Assert.Contains("<div id=\"status\">InvalidKey</div>", page);
        Assert.Contains("<div id=\"freeortrial\">True</div>", page);
        // With no valid key, the expiry shows DateTime's minimum date.
        Assert.Contains("<div id=\"validuntil\">01/01/0001</div>", page);
        Assert.Contains("<div id=\"webversion\">5.0</div>", page);
        // This holds because UpdateCheck is reset to 0 after the update-check test.
        Assert.Contains("<div id=\"updates\">False</div>", page);
    }

    [Theory]
    [InlineData("ScanningServerActions.aspx")]
    [InlineData("Activex_Actions.aspx")]
    [InlineData("AntivirusActions.aspx")]
    public void TheGridActionPagesAnswerWithoutAnAction(string url)
    {
        var response = site.Session().GetAsync(url).Result;
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // Without an action parameter, each page answers 200 with an empty or whitespace-only
        // body.
        Assert.Equal("", response.Content.ReadAsStringAsync().Result.Trim());
    }
}
