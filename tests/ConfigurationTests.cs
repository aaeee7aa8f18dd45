/*
 * Drives the configuration action pages of a running site end to end. Each test seeds rows with
 * site.Sql, sends GET or POST requests through a session from the shared Site fixture, and then
 * checks the HTTP status, the response body and the rows left in the database. Many answers are
 * JSON with an Error flag and an AddedRows array, which Rows turns into one string that can be
 * compared. Every test works on the same database, so tests use cfg- prefixed names or fixed ids,
 * and reset those rows themselves with DELETE or INSERT OR REPLACE. AssetPage and Reports seed the
 * rows that several tests build on.
 */
using System.Net;
using System.Text.Json;
using Xunit;

/// <summary>
/// xUnit passes the Site fixture of the "site" collection to the constructor, and tests in one
/// collection do not run in parallel, so they can share the database and the web root.
/// </summary>
[Collection("site")]
public class ConfigurationTests
{
    readonly Site site;
    public ConfigurationTests(Site site) { this.site = site; }

    (HttpStatusCode, string) Get(string url)
    {
        // GetAsync does not throw on an error status, so a 500 comes back as a value and tests can
        // assert it. Blocking on Result keeps every test synchronous.
        var response = site.Session().GetAsync(url).Result;
        return (response.StatusCode, response.Content.ReadAsStringAsync().Result);
    }

    /// <summary>Posts the fields as a postback of the action page (no page to take the hidden fields from).</summary>
    string Post(string url, params (string, string)[] fields) => Site.Post(site.Session(), url, fields).Content.ReadAsStringAsync().Result;

    /// <summary>
    /// Turns {"Error":true,"AddedRows":[["r1"]]} into error [["r1"]], and the same answer with
    /// Error false into [["r1"]]. GetRawText keeps the server's exact JSON text, so expected
    /// strings must match its spacing. A body without these properties throws instead of failing an
    /// assertion.
    /// </summary>
    static string Rows(string json)
    {
        var root = JsonDocument.Parse(json).RootElement;
        return (root.GetProperty("Error").GetBoolean() ? "error " : "") + root.GetProperty("AddedRows").GetRawText();
    }

    [Fact]
    public void TheAssetPagesPageListsActionsViewsLinksActionFilesAndTheDownloadsFolder()
    {
        // Inserts zeta-link before alpha-link so the page's ordering is checked, not just the
        // order of insertion.
        site.Sql("INSERT INTO tsysassetactions (name) VALUES ('Ping it'); INSERT INTO tsysviews (tblmappingtable) VALUES ('tblPrinterView');" +
                 "INSERT INTO tsysassets VALUES ('zeta-link'), ('alpha-link'); UPDATE tsysoptions SET downloadsfolder = '/srv/downloads';");
        // Writes an empty file into the web root's customassetactions folder, and the page must
        // list it by file name as a list item.
        File.WriteAllText(Path.Combine(site.Web, "customassetactions", "ping.vbs"), "");
        var (status, page) = Get("AssetPages.aspx");
        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Contains("Ping it", page);
        Assert.Contains("tblPrinterView", page);
        Assert.True(page.IndexOf("alpha-link") < page.IndexOf("zeta-link"));
        Assert.Contains("<li>ping.vbs</li>", page);
        Assert.Contains("Downloads folder: /srv/downloads", page);
    }

    [Fact]
    public void AnAssetPageIsAddedAndAnIdAlreadyTakenIsRefused()
    {
        // The page id comes from id, the label from _label and the table from _tableid. The row id
        // is echoed back as AddedRows.
        string add = "AssetpagesActions.aspx?_function=AssetPagesAdd&id=cfg-net&_label=Network&_tableid=3&rowid=r1";
        Assert.Equal("[[\"r1\"]]", Rows(Get(add).Item2));
        // The check reads one row as '|'-joined columns: id is stored as assetTypeID and _label as
        // Label.
        Assert.Equal("cfg-net|Network|3", site.Sql("SELECT assetTypeID, Label, TableID FROM assetpages WHERE uniqueid = 'cfg-net'"));
        // A second add with the same id is refused, but the answer still echoes r1, now with the
        // error flag and a message.
        string taken = Get(add).Item2;
        Assert.Equal("error [[\"r1\"]]", Rows(taken));
        Assert.Contains("A page with this name already exists.", taken);
        // Here the row id is sent as _rowid, not rowid. A non-numeric _tableid gives an error
        // answer that still echoes r2.
        Assert.Equal("error [[\"r2\"]]", Rows(Get("AssetpagesActions.aspx?_function=AssetPagesAdd&id=cfg-x&_tableid=three&_rowid=r2").Item2));
    }

    /// <summary>
    /// Values are spliced straight into the SQL, so test values must not contain quotes. The new id
    /// is read back by uniqueid, so each caller passes a uniqueid no other test uses.
    /// </summary>
    int AssetPage(string uniqueid, string assetTypeID = "T", int tableID = 0, string spanmaster = "")
    {
        site.Sql($"INSERT INTO assetpages (uniqueid, assetTypeID, Label, TableID, spanmaster) VALUES ('{uniqueid}', '{assetTypeID}', 'L', {tableID}, '{spanmaster}')");
        return int.Parse(site.Sql($"SELECT id FROM assetpages WHERE uniqueid = '{uniqueid}'"));
    }

    [Fact]
    public void OpeningSetsTheFlagGivenAndWithoutAFlagAnswers500()
    {
        int id = AssetPage("cfg-open");
        Assert.Equal(HttpStatusCode.OK, Get($"AssetpagesActions.aspx?_function=AssetPagesOpen&id={id}&visible=0").Item1);
        Get($"AssetpagesActions.aspx?_function=AssetPagesOpen&id={id}&summary=1");
        // visible=0 cleared visible and summary=1 set summary, each in its own request, while tab
        // kept its column default of 0.
        Assert.Equal("0|0|1", site.Sql($"SELECT visible, tab, summary FROM assetpages WHERE id = {id}"));
        // With none of the flags in the query, the action answers 500.
        Assert.Equal(HttpStatusCode.InternalServerError, Get($"AssetpagesActions.aspx?_function=AssetPagesOpen&id={id}").Item1);
    }

    [Fact]
    public void CategoriesLabelsAndTranslationsAreEdited()
    {
        // The asset type, table id and spanmaster (7, 7, m7) are the values the LoadCategory
        // request below must match.
        int id = AssetPage("cfg-cat", "7", 7, "m7");
        Get($"AssetpagesActions.aspx?_function=AssetPagesEditCategory&id={id}&category=Hardware");
        // LoadCategory finds the page by assettypeid and spanmaster, not by id, and sets its Label
        // to Printers. The category set just before is stored in the derived column.
        Assert.Equal("[[\"r3\"]]", Rows(Get("AssetpagesActions.aspx?_function=AssetPagesLoadCategory&label=Printers&assettypeid=7&spanmaster=m7&rowid=r3").Item2));
        Assert.Equal("Hardware|Printers", site.Sql($"SELECT derived, Label FROM assetpages WHERE id = {id}"));
        site.Sql("INSERT INTO languages VALUES ('cfg-token', 'old')");
        // Renaming a translation overwrites the value of the languages row with that token.
        Assert.Equal("[[\"r4\"]]", Rows(Get("AssetpagesActions.aspx?_function=AssetDetailsPagesRenameTranslate&uniqueid=cfg-token&translation=Neu&rowid=r4").Item2));
        Assert.Equal("Neu", site.Sql("SELECT value FROM languages WHERE token = 'cfg-token'"));
    }

    [Fact]
    public void AssetPagesAreDeletedByIdOrByUniqueId()
    {
        int id = AssetPage("cfg-del1");
        AssetPage("cfg-del2");
        // Two actions delete pages: AssetPagesDelete by numeric id and AssetDetailsPagesDelete by
        // uniqueid.
        Get($"AssetpagesActions.aspx?_function=AssetPagesDelete&id={id}");
        Get("AssetpagesActions.aspx?_function=AssetDetailsPagesDelete&uniqueid=cfg-del2");
        Assert.Equal("0", site.Sql("SELECT COUNT(*) FROM assetpages WHERE uniqueid LIKE 'cfg-del%'"));
    }

    [Fact]
    public void FilterAndSortChangesApplyToEveryTableAndABadSortStateAnswers500()
    {
        // Gives the tables table at least one row. SELECT DISTINCT returning the single row on|1
        // then shows every row got the same filter and sort values.
        site.Sql("INSERT INTO tables (db, tableRelationShipSQL) VALUES ('cfg', 'SELECT 1')");
        // The Filter state is stored as given ("on"). The Desc state "true" is stored as 1, and
        // "yes" is rejected with a 500.
        Assert.Equal(HttpStatusCode.OK, Get("AssetpagesActions.aspx?_function=type&causedByCtrl=Filter&state=on").Item1);
        Assert.Equal(HttpStatusCode.OK, Get("AssetpagesActions.aspx?_function=type&causedByCtrl=Desc&state=true").Item1);
        Assert.Equal("on|1", site.Sql("SELECT DISTINCT filter, sortdesc FROM tables"));
        Assert.Equal(HttpStatusCode.InternalServerError, Get("AssetpagesActions.aspx?_function=type&causedByCtrl=Desc&state=yes").Item1);
    }

    [Fact]
    public void ADetailPageBecomesTheMasterOfItsAssetType()
    {
        AssetPage("cfg-d1", "T9");
        AssetPage("cfg-d2", "T9");
        // Both pages start with an empty spanmaster. The answer row holds the asset type and the
        // uniqueid of the new master.
        Assert.Equal("[[\"T9\",\"cfg-d2\"]]", Rows(Post("AssetpagesActions.aspx", ("_function", "AssetEditDetailPage"), ("_uniqueid", "cfg-d2"), ("_assetTypeID", "T9"))));
        // DISTINCT yields one value, so every page of type T9 now has cfg-d2 as its spanmaster,
        // not only cfg-d2 itself.
        Assert.Equal("cfg-d2", site.Sql("SELECT DISTINCT spanmaster FROM assetpages WHERE assetTypeID = 'T9'"));
    }

    [Fact]
    public void ADescriptorFieldTakesItsNameFromThePostedFormAndABadSortOrderIsAnError()
    {
        string url = "AssetpagesActions.aspx?_function=AssetCustomDescriptorLabelsPage";
        // Only the first answer row is read. Its cells are the icon image, the ShowAs text, the
        // field name, an icon select list, the sort order and, at 6, a details checkbox.
        var row = JsonDocument.Parse(Post(url, ("_fieldName", "Owner"), ("_icon", "Person.png"), ("_showAs", "Owned by"), ("_sortorder", "4"), ("details", "on")))
            .RootElement.GetProperty("AddedRows")[0];
        // string.Join calls JsonElement.ToString, which gives string cells without quotes and the
        // number 4 as its raw text.
        Assert.Equal("<img src=\"/WS/Img/assettypes/Person.png\" />|Owned by|Owner|4", string.Join("|", row[0], row[1], row[2], row[4]));
        Assert.Contains("<option value=\"Person.png\" selected=\"selected\">", row[3].GetString());
        Assert.Contains("checked=\"checked\" name=\"details\"", row[6].GetString());
        // details=on stores Details as 1, while Tab and Summary, absent from the form, are stored
        // as 0.
        Assert.Equal("Person.png|Owned by|4|0|1|0", site.Sql("SELECT Icon, ShowAs, SortOrder, Tab, Details, Summary FROM assettypecustomfields WHERE FieldName = 'Owner'"));
        // A non-numeric _sortorder gives an error answer that echoes the _rowid.
        Assert.Equal("error [[\"r5\"]]", Rows(Post(url, ("_fieldName", "Other"), ("_icon", "Person.png"), ("_sortorder", "first"), ("_rowid", "r5"))));
        string taken = Post(url, ("_fieldName", "Owner"), ("_icon", "Person.png"), ("_sortorder", "5"));
        // A duplicate FieldName gives an error with an empty AddedRows, because no _rowid was
        // posted, and the answer carries the message checked next.
        Assert.Equal("error []", Rows(taken));
        Assert.Contains("A descriptor with this name already exists.", taken);
    }

    /// <summary>
    /// The search text cfg-rep is the prefix of every report that Reports seeds, so the grid sees
    /// exactly those three.
    /// </summary>
    const string Search = "AuthorActions.aspx?_function=UpdateQuery&reportid=1&sysparameterstring=cfg-rep&sysValue=cfg-rep&sysValue1=cfg-rep";

    void Reports()
    {
        // Deleting first lets every test and every theory case start from the same three reports.
        // Folder values are 1, 0 and 2, and types are 0, 1 and 2. Report a has quotes in its
        // description to check encoding.
        site.Sql("DELETE FROM reports WHERE display LIKE 'cfg-rep%';" +
                 "INSERT INTO reports (display, descript, folder, types) VALUES ('cfg-rep-c', 'third', 1, 0), ('cfg-rep-a', 'first \"quoted\"', 0, 1), ('cfg-rep-b', 'second', 2, 2)");
    }

    [Fact]
    public void TheAuthoringGridAnswersOnePageOfTheMatchingReports()
    {
        Reports();
        // Asks for the first page of two rows, sorted ascending on column 2, which the names below
        // show is the report name.
        var grid = JsonDocument.Parse(Get(Search + "&perpage=2&page=1&sortcolumn=2&sortdirection=asc").Item2).RootElement;
        Assert.Equal("1|3|3", string.Join("|", grid.GetProperty("page"), grid.GetProperty("total"), grid.GetProperty("records")));
        var rows = grid.GetProperty("rows");
        Assert.Equal("cfg-rep-a|cfg-rep-b", rows[0].GetProperty("name") + "|" + rows[1].GetProperty("name"));
        // The description comes back with its quotes HTML-encoded inside the JSON string.
        Assert.Equal("first &quot;quoted&quot;", rows[0].GetProperty("description").GetString());
        Assert.Contains("asset_icon_32x32.png", rows[0].GetProperty("type").GetString());
        // Report a has folder 0, which the grid shows with the title Final. The approval test's
        // cases tie folder 2 to Standard and folder 1 to User.
        Assert.Contains("title=\"Final\"", rows[0].GetProperty("approved").GetString());
        rows = JsonDocument.Parse(Get(Search + "&perpage=2&page=2&sortcolumn=2&sortdirection=asc").Item2).RootElement.GetProperty("rows");
        // Of the three matching reports, only cfg-rep-c is left for page 2.
        Assert.Equal("cfg-rep-c", Assert.Single(rows.EnumerateArray()).GetProperty("name").GetString());
    }

    [Fact]
    public void ATypeGivenToTheGridSetsItOnTheReportsTheFolderFilterKeeps()
    {
        Reports();
        // folder=standard keeps only report b (folder 2).
        var grid = JsonDocument.Parse(Get(Search + "&perpage=10&page=1&folder=standard&type=asset").Item2).RootElement;
        Assert.Equal("cfg-rep-b", Assert.Single(grid.GetProperty("rows").EnumerateArray()).GetProperty("name").GetString());
        Assert.Equal("cfg-rep-a", Assert.Single(JsonDocument.Parse(Get(Search + "&perpage=10&page=1&folder=final").Item2).RootElement.GetProperty("rows").EnumerateArray()).GetProperty("name").GetString());
        // Afterwards report b's types changed from 2 to 1, report a already had 1, and report c,
        // which the folder filter dropped, kept 0. So type=asset writes 1 only to the reports the
        // filter kept.
        Assert.Equal("cfg-rep-a|1 cfg-rep-b|1 cfg-rep-c|0", site.Sql("SELECT group_concat(display || '|' || types, ' ') FROM (SELECT * FROM reports WHERE display LIKE 'cfg-rep%' ORDER BY display)"));
    }

    [Theory]
    [InlineData("true", "2", "Standard")]
    [InlineData("false", "0", "Final")]
    [InlineData("", "1", "User")]
    public void ApprovingAQuerySetsItsFolderAndAnswersItsIcon(string state, string folder, string title)
    {
        Reports();
        string id = site.Sql("SELECT reportid FROM reports WHERE display = 'cfg-rep-a'");
        // The title sits inside a JSON string, so its quotes come back as \" and the expected text
        // is built as title=\"…\".
        Assert.Contains("title=\\\"" + title + "\\\"", Get($"AuthorActions.aspx?_function=ApproveQuery&Query={id}&state={state}").Item2);
        Assert.Equal(folder, site.Sql($"SELECT folder FROM reports WHERE reportid = {id}"));
    }

    [Fact]
    public void SavingAQueryRenamesItAndABadIdAnswers500()
    {
        Reports();
        string id = site.Sql("SELECT reportid FROM reports WHERE display = 'cfg-rep-c'");
        // saveQuery sets display from reportName and descript from reportegenskaber. Its body is
        // only the echoed rowid, not JSON.
        Assert.Equal("r6", Get($"AuthorActions.aspx?_function=saveQuery&Query={id}&reportName=cfg-rep-d&reportegenskaber=fourth&rowid=r6").Item2);
        Assert.Equal("cfg-rep-d|fourth", site.Sql($"SELECT display, descript FROM reports WHERE reportid = {id}"));
        // A Query that is not a number answers 500.
        Assert.Equal(HttpStatusCode.InternalServerError, Get("AuthorActions.aspx?_function=saveQuery&Query=x").Item1);
    }

    [Theory]
    [InlineData("saveinfouser&data4=41&data2=fr", "[[\"fr\"]]", "SELECT Language FROM lsuserscf WHERE assetusername = 41", "fr", "Settings changed")]
    [InlineData("setuserunitsproperties&data4=41&data2=9", "", "SELECT userscfinfo FROM lsuserscf WHERE assetusername = 41", "9", "Settings changed")]
    [InlineData("delitemusern&data4=41", "", "SELECT activeu FROM lsuserscf WHERE assetusername = 41", "0", "Settings changed")]
    [InlineData("saveusergroup&data=41&checked=Serial&source=contains&nochecked=n1", "[[\"n1\"]]", "SELECT keyword || selectors FROM ConfigScanRuleRe WHERE CSRid = 41", "Serialcontains", "Exclusion rules changed")]
    [InlineData("delitemuserg&data=41", "", "SELECT activeu FROM ConfigScanRuleRe WHERE CSRid = 41", "0", "Exclusion rules changed")]
    [InlineData("setremoteactiondependency&data1=41&data2=1", "", "SELECT TOEnable FROM ConfigScanRemoteActionTO WHERE CSTOid = 41", "1", "Exclusion rules changed")]
    [InlineData("editrepo&data8=41&data9=/srv/repo", "", "SELECT repositoryPath FROM ConfigScanProject WHERE CSFid = 41", "/srv/repo", "Exclusion rules changed")]
    [InlineData("editnote&data=41&subject=S2&valueApply=M2&data2=d%3C2%3E", "[[\"d&lt;2&gt;\"]]", "SELECT subject || message FROM Messages WHERE MId = 41", "S2M2", "Notes changed")]
    [InlineData("removenote&data=41", "", "SELECT COUNT(*) FROM Messages WHERE MId = 41", "0", "Notes changed")]
    public void ACustomScanningSettingIsSavedAndLogged(string action, string rows, string sql, string value, string log)
    {
        // Resets the rows with id 41 in every table the cases touch, so each case starts from the
        // same values. The 'before' log row makes the latest log entry one that the action itself
        // wrote.
        site.Sql("INSERT OR REPLACE INTO lsuserscf VALUES (41, 'en', 0, 1); INSERT OR REPLACE INTO ConfigScanRuleRe VALUES (41, 0, 'k', 'equals', 1, 1);" +
                 "INSERT OR REPLACE INTO ConfigScanRemoteActionTO VALUES (41, 0); INSERT OR REPLACE INTO ConfigScanProject (CSFid, repositoryPath) VALUES (41, 'old');" +
                 "INSERT OR REPLACE INTO Messages VALUES (41, 1, 's', 'm'); INSERT INTO tsystemlog (changelog) VALUES ('before')");
        var (status, body) = Get("CustomScanningActions.aspx?doaction=" + action);
        Assert.Equal(HttpStatusCode.OK, status);
        // Several actions answer an empty body. Those cases expect "" and skip Rows, which would
        // throw on an empty body.
        Assert.Equal(rows, body.Length == 0 ? "" : Rows(body));
        // In the editnote case, data2 is URL-decoded to d<2> and echoed HTML-encoded, and subject
        // and valueApply are stored as subject and message.
        Assert.Equal(value, site.Sql(sql));
        // The newest log row holds the case's text, logtype User and a time. The IS NOT NULL test
        // reads 1.
        Assert.Equal(log + "|User|1", site.Sql("SELECT changelog, logtype, timea IS NOT NULL FROM tsystemlog ORDER BY id DESC LIMIT 1"));
    }

    [Fact]
    public void ABadIdAnswers500OrErrorJsonWhereTheActionCatchesIt()
    {
        // These bad ids are not caught by their actions and answer 500.
        Assert.Equal(HttpStatusCode.InternalServerError, Get("CustomScanningActions.aspx?doaction=delitemuserg&data=x").Item1);
        Assert.Equal(HttpStatusCode.InternalServerError, Get("CustomScanningActions.aspx?doaction=removenote&data=").Item1);
        // saveinfouser catches a non-numeric data4 and answers error JSON that echoes objid.
        Assert.Equal("error [[\"o7\"]]", Rows(Get("CustomScanningActions.aspx?doaction=saveinfouser&data4=x&objid=o7").Item2));
        // sharenote with a non-numeric task answers an error row holding "0".
        Assert.Equal("error [[\"0\"]]", Rows(Post("CustomScanningActions.aspx", ("doaction", "sharenote"), ("task", "x"))));
    }

    [Fact]
    public void NewExclusionRulesAnswerTheirRowWithTheirNewId()
    {
        // selectmode 1 is stored as com = 1 and projectid as csid. The new id is made by the
        // database, so the expected row is built by a query.
        var row = JsonDocument.Parse(Post("CustomScanningActions.aspx", ("doaction", "newruletyperhwext"), ("selectmode", "1"), ("dbfieldname", "cfg-Serial"), ("tablena", "startswith"), ("projectid", "3")))
            .RootElement.GetProperty("AddedRows")[0];
        Assert.Equal("<a href='../exclusions.aspx'>exclusions</a>", row[0].GetString());
        Assert.Contains("<option value='startswith' selected='selected'>", row[1].GetString());
        // Cells 2 to 4 are the keyword, the project id and the new CSRid.
        Assert.Equal(site.Sql("SELECT 'cfg-Serial|3|' || CSRid FROM ConfigScanRuleRe WHERE keyword = 'cfg-Serial' AND com = 1 AND selectors = 'startswith' AND csid = 3"), string.Join("|", row[2], row[3], row[4]));
        // The ws rule's link has no ../ prefix, unlike the hw rule's, and its keyword is stored
        // raw but answered HTML-encoded.
        row = JsonDocument.Parse(Post("CustomScanningActions.aspx", ("doaction", "newruletypermsext"), ("selectmode", "0"), ("newvalue", "cfg-KB<1>")))
            .RootElement.GetProperty("AddedRows")[0];
        // '' inside the SQL literal stands for one quote, so the query yields the link with single
        // quotes that the answer contains.
        Assert.Equal(site.Sql("SELECT '<a href=''exclusions.aspx''>exclusions</a>|cfg-KB&lt;1&gt;|' || CSRWSid FROM ConfigScanRuleWS WHERE keyword = 'cfg-KB<1>' AND com = 0"), string.Join("|", row[0], row[1], row[2]));
    }

    [Fact]
    public void ASharedNoteAnswersItsNewId()
    {
        // The answer row holds the new MId, the HTML-encoded message and the task, and the action
        // logs Notes changed.
        string rows = Rows(Post("CustomScanningActions.aspx", ("doaction", "sharenote"), ("task", "6"), ("valueApply", "cfg-note <1>")));
        Assert.Equal(site.Sql("SELECT '[[\"' || MId || '\",\"cfg-note &lt;1&gt;\",\"6\"]]' FROM Messages WHERE message = 'cfg-note <1>' AND Task = 6"), rows);
        Assert.Equal("Notes changed", site.Sql("SELECT changelog FROM tsystemlog ORDER BY id DESC LIMIT 1"));
    }

    [Fact]
    public void AnFtpAccountIsAddedThenRenamedAndNotOntoAnotherAccountsName()
    {
        // An add sends name, and the answer echoes uptobrowser.
        Assert.Equal("[[\"u1\"]]", Rows(Get("UserpagesActions.aspx?action=addedit&name=cfg-ftpA&password=pw&ftpdirlength=50&uptobrowser=u1").Item2));
        // A rename sends the new name in newname and the current name in uptobrowser, and the
        // answer echoes the current name.
        Assert.Equal("[[\"cfg-ftpA\"]]", Rows(Get("UserpagesActions.aspx?action=addedit&newname=cfg-ftpB&uptobrowser=cfg-ftpA&password=pw2&ftpdirlength=60").Item2));
        // The single matching row shows that the rename replaced cfg-ftpA and did not add an
        // account.
        Assert.Equal("cfg-ftpB|pw2|60", site.Sql("SELECT name, password, ftpdirlength FROM ftpusers WHERE name LIKE 'cfg-ftp%'"));
        Get("UserpagesActions.aspx?action=addedit&name=cfg-ftpC&password=pw&ftpdirlength=5");
        // Renaming cfg-ftpB onto cfg-ftpC, which exists, is refused with an error that echoes
        // cfg-ftpB.
        string taken = Get("UserpagesActions.aspx?action=addedit&newname=cfg-ftpC&uptobrowser=cfg-ftpB&password=x").Item2;
        Assert.Equal("error [[\"cfg-ftpB\"]]", Rows(taken));
        Assert.Contains("FTP Account Name already exists.", taken);
    }

    [Fact]
    public void AnFtpAccountsOptionsAreSetOneAtATimeAndNoOptionAnswers500()
    {
        site.Sql("INSERT INTO ftpusers (name) VALUES ('cfg-opt')");
        // Each request sets one option. option1 maps to allow_ftp and option3 to usesnmplookups,
        // so the later option1=false leaves usesnmplookups at 1.
        Get("UserpagesActions.aspx?action=setoption&name=cfg-opt&option1=true");
        Get("UserpagesActions.aspx?action=setoption&name=cfg-opt&option3=true");
        Get("UserpagesActions.aspx?action=setoption&name=cfg-opt&option1=false");
        Assert.Equal("0|0|1", site.Sql("SELECT allow_ftp, allow_dirs_custom, usesnmplookups FROM ftpusers WHERE name = 'cfg-opt'"));
        // A request with no option answers 500.
        Assert.Equal(HttpStatusCode.InternalServerError, Get("UserpagesActions.aspx?action=setoption&name=cfg-opt").Item1);
    }

    [Fact]
    public void EditingAnFtpAccountSavesItAndAnswersItsRow()
    {
        site.Sql("INSERT INTO ftpusers (name) VALUES ('cfg-rem')");
        // servername is stored as the icon. Row cells follow the same layout as a descriptor row,
        // but this checkbox is written as checked name= without a value.
        var row = JsonDocument.Parse(Post("UserpagesActions.aspx", ("action", "remedit"), ("name", "cfg-rem"), ("password", "secret"), ("servername", "edit.png"), ("ftpdirlength", "70"), ("allow_dirs_custom", "on")))
            .RootElement.GetProperty("AddedRows")[0];
        Assert.Equal("<img src=\"/images/edit.png\" />|cfg-rem|secret|70", string.Join("|", row[0], row[1], row[2], row[4]));
        Assert.Contains("<option value=\"edit.png\" selected=\"selected\">", row[3].GetString());
        Assert.Contains("checked name=\"allow_dirs_custom\"", row[6].GetString());
        Assert.Equal("secret|edit.png|70|0|1|0", site.Sql("SELECT password, icon, ftpdirlength, allow_ftp, allow_dirs_custom, usesnmplookups FROM ftpusers WHERE name = 'cfg-rem'"));
        // A non-numeric ftpdirlength gives an error whose row is null, since no row id was posted.
        Assert.Equal("error [[null]]", Rows(Post("UserpagesActions.aspx", ("action", "remedit"), ("name", "cfg-rem"), ("ftpdirlength", "many"))));
        // Ampersands in the name, password and icon come back HTML-encoded in every cell.
        row = JsonDocument.Parse(Post("UserpagesActions.aspx", ("action", "remedit"), ("name", "R&D"), ("password", "p&q"), ("servername", "r&d.png"), ("ftpdirlength", "1"))).RootElement.GetProperty("AddedRows")[0];
        Assert.Equal("<img src=\"/images/r&amp;d.png\" />|R&amp;D|p&amp;q", string.Join("|", row[0], row[1], row[2]));
    }

    [Fact]
    public void FtpAccountsSavedQueriesAndMenusAreDeleted()
    {
        site.Sql("INSERT INTO ftpusers (name) VALUES ('cfg-gone'); INSERT INTO reports (display) VALUES ('cfg-qry'), ('cfg-menu')");
        // delmenu takes a reportid, while delqry deletes a report by its display name.
        string menu = site.Sql("SELECT reportid FROM reports WHERE display = 'cfg-menu'");
        Get("UserpagesActions.aspx?action=delftp&name=cfg-gone&servername=s");
        Get("UserpagesActions.aspx?action=delqry&name=cfg-qry");
        Get("UserpagesActions.aspx?action=delmenu&menuid=" + menu);
        Assert.Equal("0|0", site.Sql("SELECT (SELECT COUNT(*) FROM ftpusers WHERE name = 'cfg-gone'), (SELECT COUNT(*) FROM reports WHERE display IN ('cfg-qry', 'cfg-menu'))"));
        // A non-numeric menuid answers 500.
        Assert.Equal(HttpStatusCode.InternalServerError, Get("UserpagesActions.aspx?action=delmenu&menuid=x").Item1);
    }

    [Fact]
    public void AWebUserIsAddedGivenItsRoleAndDeleted()
    {
        // The answer row holds the new sys_webRoles id, the name and the role. That id is then
        // used as menuid and webuserid.
        var row = JsonDocument.Parse(Post("UserpagesActions.aspx", ("action", "addwebuser"), ("username", "cfg-admins"), ("roleid", "5"))).RootElement.GetProperty("AddedRows")[0];
        Assert.Equal(site.Sql("SELECT id || '|cfg-admins|5' FROM sys_webRoles WHERE Name = 'cfg-admins' AND WebRole = 5"), string.Join("|", row[0], row[1], row[2]));
        string id = row[0].GetString();
        // editrol takes the row id in menuid and the new name and role, and echoes uptobrowser.
        Assert.Equal("[[\"w1\"]]", Rows(Get($"UserpagesActions.aspx?action=editrol&menuid={id}&username=cfg-ops&roleid=4&uptobrowser=w1").Item2));
        Assert.Equal("cfg-ops|4", site.Sql($"SELECT Name, WebRole FROM sys_webRoles WHERE id = {id}"));
        Assert.Equal("[[\"w1\"]]", Rows(Get($"WebUserActions.aspx?action=delwebuser&webuserid={id}&uptobrowser=w1").Item2));
        Assert.Equal("0", site.Sql($"SELECT COUNT(*) FROM sys_webRoles WHERE id = {id}"));
        // A bad id is caught by both actions, which answer error JSON echoing newname.
        Assert.Equal("error [[\"n1\"]]", Rows(Get("WebUserActions.aspx?action=delwebuser&webuserid=x&newname=n1").Item2));
        Assert.Equal("error [[\"n2\"]]", Rows(Get("UserpagesActions.aspx?action=editrol&menuid=x&newname=n2").Item2));
    }

    [Fact]
    public void TheWaitTimePageAddsItsNewColumnsOnceAndShowsEachStepsValues()
    {
        // The first load adds the new columns. The second load, after the update, must not add
        // them again and must show the stored values.
        Get("ItemWaittime.aspx");
        site.Sql("UPDATE tlkpWaittime SET pingTime = 42, Assets_warrantybyAssetTechUrl = 7");
        var (status, page) = Get("ItemWaittime.aspx");
        Assert.Equal(HttpStatusCode.OK, status);
        // After both loads, waittimeUUID and filecheckupAssetsTechUrl read 1 and the table has 171
        // columns.
        Assert.Equal("1|1|171", site.Sql("SELECT waittimeUUID, filecheckupAssetsTechUrl, (SELECT COUNT(*) FROM pragma_table_info('tlkpWaittime')) FROM tlkpWaittime"));
        Assert.Contains("name=\"pingTime\" value=\"42\"", page);
        Assert.Contains("<th>Scan_Filewarranty</th>", page);
        Assert.Contains("name=\"Assets_warrantybyAssetTechUrl\" value=\"7\"", page);
    }

    [Theory]
    [InlineData("&itemwaittimecommentident=7&removecomment=1&newcomment=8", "7")]
    [InlineData("&removecomment=1&newcomment=8", "-1")]
    [InlineData("&newcomment=8", "8")]
    [InlineData("&newcomment=", "5")]
    public void EditingAnItemsCommentSetsTheCommentGivenAndClearsTheCachedUpdates(string query, string comment)
    {
        // Seeds item 51 with comment 0 and two _info rows. Each edit must remove every psupdates
        // row but keep cfg-keep.
        site.Sql("INSERT OR REPLACE INTO _itemwaittime VALUES (51, 0); INSERT INTO _info VALUES ('psupdates'), ('cfg-keep')");
        // A successful edit answers an empty body.
        Assert.Equal("", Get("ItemwaitTimeActions.aspx?action=edit&service=51" + query).Item2);
        // Traced per case: removecomment with an ident stores that ident (7), removecomment alone
        // stores -1, newcomment alone stores it (8), and an empty newcomment stores 5.
        Assert.Equal(comment, site.Sql("SELECT _itemwaittimecommentident FROM _itemwaittime WHERE _itemwaittimeident = 51"));
        Assert.Equal("0|1", site.Sql("SELECT SUM(_name = 'psupdates'), SUM(_name = 'cfg-keep') > 0 FROM _info"));
    }

    [Fact]
    public void EditingWithoutAServiceAnswers500()
    {
        // An edit without service answers 500.
        Assert.Equal(HttpStatusCode.InternalServerError, Get("ItemwaitTimeActions.aspx?action=edit&newcomment=8").Item1);
    }

    [Fact]
    public void ANewCommentIsSetUnlessItsIdIsNegativeOrMissing()
    {
        site.Sql("INSERT OR REPLACE INTO _itemwaittime VALUES (52, 0); INSERT INTO _info VALUES ('psupdates')");
        // A negative newcommentident answers 500 with error JSON and an empty AddedRows.
        var (status, body) = Get("ItemwaitTimeActions.aspx?action=getnew&itemwaittimeident=52&newcommentident=-3");
        Assert.Equal(HttpStatusCode.InternalServerError, status);
        Assert.Equal("error []", Rows(body));
        // The comment stays 0, but the psupdates row is gone all the same.
        Assert.Equal("0|0", site.Sql("SELECT _itemwaittimecommentident, (SELECT COUNT(*) FROM _info WHERE _name = 'psupdates') FROM _itemwaittime WHERE _itemwaittimeident = 52"));
        Assert.Equal("[[\"12\"]]", Rows(Get("ItemwaitTimeActions.aspx?action=getnew&itemwaittimeident=52&newcommentident=12").Item2));
        Assert.Equal("12", site.Sql("SELECT _itemwaittimecommentident FROM _itemwaittime WHERE _itemwaittimeident = 52"));
        // Without newcommentident the answer is an error that echoes savedrows.
        Assert.Equal("error [[\"s1\"]]", Rows(Get("ItemwaitTimeActions.aspx?action=getnew&itemwaittimeident=52&savedrows=s1").Item2));
    }
}
