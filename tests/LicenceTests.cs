/*
 * Drives the licence pages of a running site over HTTP and checks both the answers and the
 * database rows behind them. Each test seeds rows with site.Sql and calls my_licenses.aspx,
 * LicenseTracking.aspx, ProductKeysActions.aspx or LicenseSaveKey.aspx. The calls are GET query
 * strings, Site.PostBack forms or a multipart upload, and the test then reads the touched tables
 * back with site.Sql. The local helpers block on each task's Result, so a request has finished
 * before the next step reads the database. Tests that change the stored date format or the
 * SETTINGS row restore them in a finally block, so later tests on the same site start from a
 * usable state.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// All tests here belong to the "site" collection, and xUnit hands the shared Site instance to the
/// constructor.
/// </summary>
[Collection("site")]
public class LicenceTests
{
    readonly Site site;
    public LicenceTests(Site site) { this.site = site; }

    /// <summary>Runs the inserts and answers the id of the last row they made.</summary>
    int Insert(string sql) => int.Parse(site.Sql(sql + "; SELECT last_insert_rowid();"));

    /// <summary>
    /// Adds a licence row with quantity 5 and cost 12.5 and answers its id. The name is pasted into
    /// a SQL literal, so it must not hold a quote.
    /// </summary>
    int Licence(string name) => Insert("INSERT INTO SoftwareLicenses (ColumnSoftwareName, Quantity, Cost) VALUES ('" + name + "', 5, 12.5)");

    HttpResponseMessage Get(string url) => site.Session().GetAsync(url).Result;

    static string Body(HttpResponseMessage response) => response.Content.ReadAsStringAsync().Result;

    HttpResponseMessage PostBack(string page, params (string, string)[] fields) => Site.PostBack(site.Session(), page, fields);

    /// <summary>
    /// Answers an empty string when the response has no Location header, so redirect checks compare
    /// text rather than handle null.
    /// </summary>
    static string Location(HttpResponseMessage response) =>
        response.Headers.NonValidated.TryGetValues("Location", out var values) ? values.ToString() : string.Empty;

    /// <summary>Posts a file to the licence page's upload, as its form does, with the page's own hidden fields.</summary>
    HttpResponseMessage Upload(string query, string fileName, string content, string pref, string newName = "")
    {
        // The page is fetched with the same client that posts the form, so the harvested hidden
        // values go back with that session.
        var client = site.Session();
        string page = client.GetStringAsync("my_licenses.aspx").Result;
        var form = new MultipartFormDataContent();
        // Copies every hidden input whose attributes come in name, id, value order, HTML-decoding
        // each value because it was read from attribute text. A hidden input written in another
        // order would be left out of the post.
        foreach (Match m in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            form.Add(new StringContent(WebUtility.HtmlDecode(m.Groups[2].Value)), m.Groups[1].Value);
        form.Add(new StringContent(pref), "ctl00$cph_MainContent$txt_filename");
        form.Add(new StringContent(newName), "ctl00$cph_MainContent$txt_newfilename");
        // The file part carries the UTF-8 bytes of content, so an empty string yields a zero-byte
        // file, as the refused-upload test needs.
        form.Add(new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(content)), "ctl00$cph_MainContent$file_lic", fileName);
        // The query, such as action=addfilesave&lid=7, rides on the URL while the fields travel in
        // the multipart body.
        return client.PostAsync("my_licenses.aspx?" + query, form).Result;
    }

    [Fact]
    public void EachListActionShowsItsRowsOfTheLicence()
    {
        // The licence gets one device (Exclude 0), one config (Exclude 1), one software entry and
        // one excluded file, so each list action has rows that it should show and rows that it
        // should leave out.
        int lid = Licence("ListedSoftware");
        site.Sql("INSERT INTO LicenseDevices (LicenseId, Name, Exclude) VALUES (" + lid + ", 'ListedDevice', 0), (" + lid + ", 'ListedConfig', 1);" +
                 "INSERT INTO LicenseSoftware (LicenseId, SoftwareName) VALUES (" + lid + ", 'ListedEntry');" +
                 "INSERT INTO ExcludedFiles (LicenseId, FileName) VALUES (" + lid + ", 'ListedHotfix.txt')");
        // Maps each action to a name that must appear as an element's whole text and a string that
        // must not appear anywhere. An empty second value skips the absence check.
        var expected = new Dictionary<string, (string, string)>
        {
            ["multiadd"] = ("ListedConfig", ""),
            ["adddevices"] = ("ListedDevice", "ListedHotfix"),
            ["addcms"] = ("ListedDevice", "ListedEntry"),
            ["excludelicensetypes"] = ("ListedSoftware", "ListedDevice"),
            ["excludeconfigs"] = ("ListedConfig", "ListedDevice"),
            ["excludedevices"] = ("ListedDevice", "ListedConfig"),
            ["excludesoftware"] = ("ListedEntry", "ListedDevice"),
            ["excludehotfixes"] = ("ListedHotfix.txt", "ListedDevice"),
        };
        foreach (var (action, (shown, hidden)) in expected)
        {
            var response = Get("my_licenses.aspx?action=" + action + "&lid=" + lid);
            string page = Body(response);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // Every list action must also render the date format block with this exact content.
            Assert.Contains("<div id=\"dateformat\">day-0,month-1,year-2</div>", page);
            // Wrapping the name in > and < requires it to be a complete element text, for example
            // ">ListedDevice<", not part of a longer word.
            Assert.Contains(">" + shown + "<", page);
            // A prefix such as "ListedHotfix" also rules out "ListedHotfix.txt", so one check
            // covers the full file name.
            if (hidden.Length > 0) Assert.DoesNotContain(hidden, page);
        }
        // The licence types list of multiadd holds the licences without device licensing.
        Assert.Matches("id=\"ctl00_cph_MainContent_types\".*>ListedSoftware<", Body(Get("my_licenses.aspx?action=multiadd&lid=" + lid)).Replace("\n", ""));
    }

    [Fact]
    public void AListActionWithABadLicenceIdAnswersTheErrorAndWithoutOneShowsNothing()
    {
        // A non-numeric lid makes the page fail with status 500 and a body that starts with .NET's
        // number-format message.
        var bad = Get("my_licenses.aspx?action=adddevices&lid=abc");
        Assert.Equal(HttpStatusCode.InternalServerError, bad.StatusCode);
        Assert.StartsWith("Input string was not in a correct format.", Body(bad));
        // Without any lid the page still answers 200 but renders no results element.
        var none = Get("my_licenses.aspx?action=excludehotfixes");
        Assert.Equal(HttpStatusCode.OK, none.StatusCode);
        Assert.DoesNotContain("ctl00_cph_MainContent_results", Body(none));
    }

    [Fact]
    public void ADateFormatWithoutAPickerPatternStopsThePage()
    {
        // The page is visited once before the stored format is read back for restoring.
        Get("my_licenses.aspx");
        string format = site.Sql("SELECT DateFormat FROM uws_preferences WHERE UserLogin = 'Anonymous\\Anonymous'");
        // dd.MM.yyyy is a format the page refuses to turn into a picker pattern, so the next
        // request must fail with status 500.
        site.Sql("UPDATE uws_preferences SET DateFormat = 'dd.MM.yyyy' WHERE UserLogin = 'Anonymous\\Anonymous'");
        try
        {
            var response = Get("my_licenses.aspx");
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Contains("The error that caused this bug: \"dd.MM.yyyy not a valid date format", Body(response));
        }
        finally { site.Sql("UPDATE uws_preferences SET DateFormat = '" + format + "' WHERE UserLogin = 'Anonymous\\Anonymous'"); }
    }

    [Fact]
    public void TheSoftwareGridPagesSortsSearchesAndLeavesOutTheLicencesNames()
    {
        int lid = Licence("GridLicence");
        // Inventory holds GridAlpha once, GridBeta twice and GridGamma three times. GridBeta is
        // also listed as a device of the new licence.
        site.Sql("INSERT INTO SoftwareInventory VALUES ('GridAlpha', 'Pub A', '1'), ('GridBeta', 'Pub B', '2'), ('GridBeta', 'Pub B', '2'), ('GridGamma', 'Pub C', '3'), ('GridGamma', 'Pub C', '3'), ('GridGamma', 'Pub C', '3');" +
                 "INSERT INTO LicenseDevices (LicenseId, Name) VALUES (" + lid + ", 'GridBeta')");
        // With lid -1 no licence filters names, and sorting by total descending gives Gamma 3,
        // Beta 2, Alpha 1. The answer skips one row and takes rp=2, so the rows are Beta then
        // Alpha while records still reports 3. Each id is the name followed by the version, such
        // as GridBeta2.
        string all = Body(Get("my_licenses.aspx?action=edit&lid=-1&page=2&rp=2&start=2&sortname=total&sortorder=desc&searchname=Grid"));
        Assert.Equal("{\"page\":2,\"total\":3,\"records\":3,\"rows\":[{\"id\":\"GridBeta2\",\"name\":\"GridBeta\",\"publisher\":\"Pub B\",\"version\":\"2\",\"total\":\"2\"}," +
                     "{\"id\":\"GridAlpha1\",\"name\":\"GridAlpha\",\"publisher\":\"Pub A\",\"version\":\"1\",\"total\":\"1\"}]}", all);
        // This licence lists GridBeta, so Beta is left out, and the total filter of 1 drops
        // Gamma's 3, which leaves only Alpha.
        string filtered = Body(Get("my_licenses.aspx?action=edit&lid=" + lid + "&page=1&rp=10&start=1&sortname=name&sortorder=asc&searchname=Grid&searchpublisher=Pub&searchtotal=1"));
        Assert.Equal("{\"page\":1,\"total\":1,\"records\":1,\"rows\":[{\"id\":\"GridAlpha1\",\"name\":\"GridAlpha\",\"publisher\":\"Pub A\",\"version\":\"1\",\"total\":\"1\"}]}", filtered);
    }

    [Fact]
    public void DeletesRemoveTheRowsAndALicenceIsFlaggedWithItsRows()
    {
        int lid = Licence("DeletedSoftware");
        // Each seeded row's id is kept so that each delete action can address it.
        int user = Insert("INSERT INTO LicenseUsers (LicenseId, Name) VALUES (" + lid + ", 'gone')");
        int cm = Insert("INSERT INTO LicenseDevices (LicenseId, Name) VALUES (" + lid + ", 'cm')");
        int device = Insert("INSERT INTO LicenseDevices (LicenseId, Name) VALUES (" + lid + ", 'device')");
        int exclusion = Insert("INSERT INTO LicenseDevices (LicenseId, Name, Exclude) VALUES (" + lid + ", 'exclusion', 1)");
        int software = Insert("INSERT INTO LicenseSoftware (LicenseId, SoftwareName) VALUES (" + lid + ", 'entry')");
        // The file row and the user named 'kept' are not touched by the delete actions. They let
        // the licence-level delete show its flagging on remaining rows.
        site.Sql("INSERT INTO SoftwareLicenceFiles (LicenseId, FileName) VALUES (" + lid + ", 'f.txt'); INSERT INTO LicenseUsers (LicenseId, Name) VALUES (" + lid + ", 'kept')");
        // Each action takes its row id in its own parameter name. multiadddevice removes the
        // device by did, and deleteexclusion takes the exclusion row's id as licenseid.
        foreach (string url in new[] { "deleteuser&uid=" + user, "deletecm&cid=" + cm, "multiadddevice&did=" + device, "deletesoftware&sid=" + software, "deleteexclusion&licenseid=" + exclusion })
        {
            var response = Get("my_licenses.aspx?action=" + url);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // A successful delete answers 200 with an empty body.
            Assert.Equal("", Body(response));
        }
        // Only the untouched user remains, so deleteuser removes its row outright rather than
        // flagging it.
        Assert.Equal("kept", site.Sql("SELECT group_concat(Name) FROM LicenseUsers WHERE LicenseId = " + lid));
        // Both plain device rows are gone, while the exclusion row is kept with Deleted set to 1.
        // site.Sql joins columns with '|'.
        Assert.Equal("exclusion|1", site.Sql("SELECT group_concat(Name), group_concat(Deleted) FROM LicenseDevices WHERE LicenseId = " + lid));
        Assert.Equal("0", site.Sql("SELECT COUNT(*) FROM LicenseSoftware WHERE LicenseId = " + lid));

        // Deleting the licence removes nothing here; it sets Deleted on the licence row.
        Assert.Equal(HttpStatusCode.OK, Get("my_licenses.aspx?action=deletelicense&licenseid=" + lid).StatusCode);
        // MIN(Deleted) equal to 1 means every remaining file, device and user row of the licence
        // was flagged along with the licence.
        Assert.Equal("1|1|1|1", site.Sql("SELECT (SELECT Deleted FROM SoftwareLicenses WHERE Id = " + lid + "), (SELECT MIN(Deleted) FROM SoftwareLicenceFiles WHERE LicenseId = " + lid + "), " +
                                         "(SELECT MIN(Deleted) FROM LicenseDevices WHERE LicenseId = " + lid + "), (SELECT MIN(Deleted) FROM LicenseUsers WHERE LicenseId = " + lid + ")"));

        // A non-numeric uid fails with 500, and the body is exactly the format message, nothing
        // more.
        var bad = Get("my_licenses.aspx?action=deleteuser&uid=x");
        Assert.Equal(HttpStatusCode.InternalServerError, bad.StatusCode);
        Assert.Equal("Input string was not in a correct format.", Body(bad));
    }

    [Fact]
    public void AddsUsersSoftwareAndDeviceRowsInEveryForm()
    {
        int lid = Licence("AddedSoftware");
        // The added user comes back as a single AddedRows row holding the selected value, with an
        // empty Columns list.
        Assert.Equal("{\"Error\":false,\"Emsg\":\"\",\"AddedRows\":[[\"alice\"]],\"Columns\":[]}", Body(Get("my_licenses.aspx?action=multiadduser&licenseid=" + lid + "&selected=alice")));
        // This action reads the licence id from uid and stores the posted name and version as a
        // software row.
        Assert.Contains("[[\"sel\"]]", Body(Get("my_licenses.aspx?action=addsoftwareversion&uid=" + lid + "&SoftwareName=Office&SoftwareVersion=16&selected=sel")));
        // Here sid is the licence id and selected becomes the SoftwareId, which leaves name and
        // version empty, as the read-back below shows.
        Assert.Contains("[[\"77\"]]", Body(Get("my_licenses.aspx?action=multiaddsoftware&sid=" + lid + "&selected=77")));
        // The day-first date 31/12/2024 is stored in PONumber as 2024-12-31 00:00:00.
        Assert.Contains("\"Error\":false", Body(Get("my_licenses.aspx?action=multiaddconfig&did=" + lid + "&n=config&d=pc1&t=site&c=2.5&q=3&p=31/12/2024&selected=s")));
        // A date that does not parse, like "nodate", leaves PONumber empty, and cost 4 is stored
        // as 4.0.
        Assert.Contains("\"Error\":false", Body(Get("my_licenses.aspx?action=multiaddcm&cid=" + lid + "&n=contract&d=pc2&t=care&c=4&q=1&p=nodate&selected=s")));
        // The posted device answers one row ordered as date, quantity, cost, type, name, device
        // and the new row id, which is read from the table to build the expected text.
        string added = Body(PostBack("my_licenses.aspx", ("action", "adddevice"), ("lid", lid.ToString()), ("n", "device"), ("d", "pc3"), ("p", "01/02/2025"), ("t", "seat"), ("q", "2"), ("c", "7.5")));
        string id = site.Sql("SELECT Id FROM LicenseDevices WHERE Name = 'device' AND LicenseId = " + lid);
        Assert.Equal("{\"Error\":false,\"Emsg\":\"\",\"AddedRows\":[[\"01/02/2025\",\"2\",\"7.5\",\"seat\",\"device\",\"pc3\",\"" + id + "\"]],\"Columns\":[]}", added);
        // An exclusion posted without q, c, p or t stores quantity 0, cost 0.0, an empty type and
        // an empty date, with Exclude set to 1.
        PostBack("my_licenses.aspx", ("action", "adddevice"), ("lid", lid.ToString()), ("n", "excluded"), ("d", "pc4"), ("type", "exclusion"));

        Assert.Equal("alice", site.Sql("SELECT Name FROM LicenseUsers WHERE LicenseId = " + lid));
        // Rows are joined by newlines: the version row has an empty SoftwareId, and the id row has
        // an empty name and version.
        Assert.Equal("Office|16|\n||77", site.Sql("SELECT SoftwareName, SoftwareVersion, SoftwareId FROM LicenseSoftware WHERE LicenseId = " + lid + " ORDER BY Id"));
        Assert.Equal("config|pc1|site|3|2.5|2024-12-31 00:00:00|0\ncontract|pc2|care|1|4.0||0\ndevice|pc3|seat|2|7.5|2025-02-01 00:00:00|0\nexcluded|pc4||0|0.0||1",
                     site.Sql("SELECT Name, Device, Type, Quantity, Cost, PONumber, Exclude FROM LicenseDevices WHERE LicenseId = " + lid + " ORDER BY Id"));

        // A cost of "abc" answers Error true with the format message and echoes selectedrow as the
        // added row.
        Assert.Equal("{\"Error\":true,\"Emsg\":\"Input string was not in a correct format.\",\"AddedRows\":[[\"row\"]],\"Columns\":[]}",
                     Body(Get("my_licenses.aspx?action=multiaddcm&cid=" + lid + "&n=x&d=x&t=x&c=abc&q=1&selectedrow=row")));
        Assert.Contains("\"Error\":true", Body(Get("my_licenses.aspx?action=multiaddconfig&did=" + lid + "&n=x&d=x&t=x&c=1&q=many")));
        // Four device rows remain from the successful adds, so neither failed request above added
        // a row.
        Assert.Equal("4", site.Sql("SELECT COUNT(*) FROM LicenseDevices WHERE LicenseId = " + lid));
    }

    [Fact]
    public void ExclusionsAreSavedOneByOneOrAsAList()
    {
        int lid = Licence("ExcludingSoftware");
        // A single exclusion saved by GET echoes its selected name.
        Assert.Contains("[[\"single\"]]", Body(Get("my_licenses.aspx?action=excludesave&licenseid=" + lid + "&selected=single")));
        // pstr2 holds a JSON array of names. "name1 " comes back trimmed, and each name is paired
        // with the id of the row it created.
        string names = Body(PostBack("my_licenses.aspx", ("action", "exj"), ("lid", lid.ToString()), ("pstr2", "[\"name1 \",\"name2\"]")));
        var ids = site.Sql("SELECT Id FROM LicenseDevices WHERE LicenseId = " + lid + " AND Name LIKE 'name%' ORDER BY Id").Split('\n');
        Assert.Equal("{\"Error\":false,\"Emsg\":\"\",\"AddedRows\":[[\"name1\",\"" + ids[0] + "\"],[\"name2\",\"" + ids[1] + "\"]],\"Columns\":[]}", names);
        // With excj each entry is a [name, device] pair, and the answer row is name, new id,
        // device.
        string pairs = Body(PostBack("my_licenses.aspx", ("action", "excj"), ("lid", lid.ToString()), ("pstr2", "[[\"pair\",\"pc9\"]]")));
        string pairId = site.Sql("SELECT Id FROM LicenseDevices WHERE LicenseId = " + lid + " AND Name = 'pair'");
        Assert.Contains("[[\"pair\",\"" + pairId + "\",\"pc9\"]]", pairs);
        // All four rows, whichever form made them, are stored with Exclude 1.
        Assert.Equal("single|1\nname1|1\nname2|1\npair|1", site.Sql("SELECT Name, Exclude FROM LicenseDevices WHERE LicenseId = " + lid + " ORDER BY Id"));

        // With lid -1 and type new a licence named after the entry is created, and the exclusion
        // is filed under it. The answer pairs the name with the new licence id.
        string made = Body(PostBack("my_licenses.aspx", ("action", "excj"), ("lid", "-1"), ("type", "new"), ("pstr2", "[[\"MadeByList\",\"pc8\"]]")));
        string newLicence = site.Sql("SELECT Id FROM SoftwareLicenses WHERE ColumnSoftwareName = 'MadeByList'");
        Assert.Contains("[[\"MadeByList\",\"" + newLicence + "\"]]", made);
        Assert.Equal("MadeByList|pc8|1", site.Sql("SELECT Name, Device, Exclude FROM LicenseDevices WHERE LicenseId = " + newLicence));
        // exj with lid -1 also creates a licence per name without needing a type field.
        made = Body(PostBack("my_licenses.aspx", ("action", "exj"), ("lid", "-1"), ("pstr2", "[\"MadeByName\"]")));
        newLicence = site.Sql("SELECT Id FROM SoftwareLicenses WHERE ColumnSoftwareName = 'MadeByName'");
        Assert.Contains("[[\"MadeByName\",\"" + newLicence + "\"]]", made);
        Assert.Equal("MadeByName|1", site.Sql("SELECT Name, Exclude FROM LicenseDevices WHERE LicenseId = " + newLicence));

        // A pstr2 that is not a JSON list answers Error true instead of failing the request.
        Assert.Contains("\"Error\":true", Body(PostBack("my_licenses.aspx", ("action", "exj"), ("lid", lid.ToString()), ("pstr2", "not a list"))));
    }

    [Fact]
    public void LicencePropertiesAreSavedFromBothForms()
    {
        int lid = Licence("PropertiesSoftware");
        // Posting with action excludesoftware saves the name, vendor, licence type and price of
        // the licence.
        var saved = PostBack("my_licenses.aspx", ("action", "excludesoftware"), ("lid", lid.ToString()), ("n", "Renamed"), ("vendor", "Vendor"), ("licensetype", "Site"), ("c", "9.5"));
        Assert.Equal(HttpStatusCode.OK, saved.StatusCode);
        Assert.Equal("Renamed|Vendor|Site|9.5", site.Sql("SELECT ColumnSoftwareName, ColumnVendor, ColumnLicense_Type, ColumnPrice FROM SoftwareLicenses WHERE Id = " + lid));
        // The multiadd form saves more columns: exl true becomes DeviceLicense 1, and the
        // day-first 15/03/2024 becomes ColumnPO 2024-03-15 00:00:00.
        PostBack("my_licenses.aspx", ("action", "multiadd"), ("lid", lid.ToString()), ("n", "Edited"), ("vendor", "V2"), ("exl", "true"), ("dt", "15/03/2024"),
                 ("licensetype", "User"), ("quantity", "10"), ("version", "2.1"), ("c", "99.5"));
        Assert.Equal("Edited|V2|1|2024-03-15 00:00:00|User|10|2.1|99.5",
                     site.Sql("SELECT ColumnSoftwareName, ColumnVendor, DeviceLicense, ColumnPO, ColumnLicense_Type, ColumnQuantity, ColumnAppVersion, ColumnPrice FROM SoftwareLicenses WHERE Id = " + lid));

        // Quantity "ten" fails the post with 500 and exactly the format message.
        var bad = PostBack("my_licenses.aspx", ("action", "multiadd"), ("lid", lid.ToString()), ("n", "Not saved"), ("quantity", "ten"), ("c", "1"));
        Assert.Equal(HttpStatusCode.InternalServerError, bad.StatusCode);
        Assert.Equal("Input string was not in a correct format.", Body(bad));
        Assert.Equal(HttpStatusCode.InternalServerError, PostBack("my_licenses.aspx", ("action", "excludesoftware"), ("lid", lid.ToString()), ("c", "cheap")).StatusCode);
        // The name is still "Edited", so neither failed post saved any of its fields.
        Assert.Equal("Edited", site.Sql("SELECT ColumnSoftwareName FROM SoftwareLicenses WHERE Id = " + lid));
    }

    /// <summary>
    /// Two cases: a plain upload goes to SoftwareLicenceFiles with the uploaded name, and
    /// type=exclusion goes to ExcludedFiles under the new name. kind selects the action suffix,
    /// such as downloadfile or downloadexcludedfile.
    /// </summary>
    [Theory]
    [InlineData("", "SoftwareLicenceFiles", "licensefile", "file", "")]
    [InlineData("&type=exclusion", "ExcludedFiles", "excludedfile", "excludedfile", "renamed")]
    public void AttachmentsAreUploadedDownloadedRenamedAndDeleted(string type, string table, string css, string kind, string newName)
    {
        int lid = Licence("AttachedSoftware");
        string reply = Body(Upload("action=addfilesave&lid=" + lid + type, "key.txt", "licence text", "Key file", newName));
        // A new name keeps the uploaded extension, so "renamed" becomes "renamed.txt"; without one
        // the original "key.txt" stays.
        string name = newName.Length > 0 ? newName + ".txt" : "key.txt";
        // The columns come back as Id, RealFileName, FileName, Pref, and row[2..] takes the last
        // two.
        var row = site.Sql("SELECT Id, RealFileName, FileName, Pref FROM " + table + " WHERE LicenseId = " + lid).Split('|');
        Assert.Equal(new[] { name, "Key file" }, row[2..]);
        Assert.Equal("<script language=javascript>parent.responseresults3({\"Error\":false,\"Emsg\":\"\",\"AddedRows\":[[\"\\u003cspan class=\\\"" + css + "\\\" title=\\\"" + row[1] + "\\\"\\u003e" + name +
                     "\\u003c/span\\u003e\",\"" + row[1] + "\",\"Key file\"]],\"Columns\":[]});</script>", reply);
        // The file is stored under the web root's Uploads/License_Uploads as the real name, a dot,
        // then the file name, for example "<real>.key.txt".
        string stored = Path.Combine(site.Web, "Uploads", "License_Uploads", row[1] + "." + name);
        Assert.Equal("licence text", File.ReadAllText(stored));

        // The download action takes the file row's id in a parameter named lid.
        var download = Get("my_licenses.aspx?action=download" + kind + "&lid=" + row[0]);
        Assert.Equal("licence text", Body(download));
        Assert.Equal("attachment; filename=" + name, download.Content.Headers.ContentDisposition.ToString());

        // Renaming changes the Pref description, not the file name, and %20 arrives as a space.
        Assert.Contains("[[\"Renamed file\"]]", Body(Get("my_licenses.aspx?action=rename" + kind + "&fid=" + row[0] + "&selected=Renamed%20file")));
        Assert.Equal("Renamed file", site.Sql("SELECT Pref FROM " + table + " WHERE Id = " + row[0]));

        // Deleting flags the row with Deleted 1 and removes the stored file from disk, so a later
        // download fails with status 500 and its message.
        Assert.Equal(HttpStatusCode.OK, Get("my_licenses.aspx?action=delete" + kind + "&fid=" + row[0]).StatusCode);
        Assert.Equal("1", site.Sql("SELECT Deleted FROM " + table + " WHERE Id = " + row[0]));
        Assert.False(File.Exists(stored));
        var gone = Get("my_licenses.aspx?action=download" + kind + "&lid=" + row[0]);
        Assert.Equal(HttpStatusCode.InternalServerError, gone.StatusCode);
        Assert.Equal("The file could not be downloaded", Body(gone));
    }

    [Fact]
    public void AnUploadIsRefusedWhenEmptyOfAnotherTypeOrOutsideTheFolder()
    {
        int lid = Licence("RefusedUploads");
        // A zero-byte upload is answered with a 302 redirect back to the page, carrying the error
        // and the lid in the query.
        var empty = Upload("action=addfilesave&lid=" + lid, "empty.txt", "", "x");
        Assert.Equal(HttpStatusCode.Found, empty.StatusCode);
        // The Location is compared raw, so the "<br>" and spaces in it arrive unencoded.
        Assert.Equal("/my_licenses.aspx?error=<br>Empty file received&lid=" + lid, Location(empty));
        // The refusal for a .exe upload is read after URL-decoding the Location.
        Assert.Contains("The extension .exe is not permitted for security reasons", WebUtility.UrlDecode(Location(Upload("action=addfilesave&lid=" + lid, "tool.exe", "x", "x"))));
        // A new name holding a slash gives "sub/key.txt", which is refused as a file name.
        Assert.Contains("The file name sub/key.txt is not a valid file name", WebUtility.UrlDecode(Location(Upload("action=addfilesave&lid=" + lid, "key.txt", "x", "x", "sub/key"))));
        // None of the refused uploads left a row.
        Assert.Equal("0", site.Sql("SELECT COUNT(*) FROM SoftwareLicenceFiles WHERE LicenseId = " + lid));
    }

    [Fact]
    public void LicenceTrackingListsLicencesAgainstInstallsAndProductKeysWithTheCurrency()
    {
        // The suite has quantity 4 and price 20.5 and two installs in inventory. A deleted licence
        // must not be listed. The two keys share one LicenseV, with counts 2 and 3, stock 1 and 0,
        // and used 0 and 1.
        site.Sql("INSERT INTO SoftwareLicenses (ColumnSoftwareName, ColumnVendor, ColumnLicense_Type, ColumnQuantity, ColumnPrice) VALUES ('TrackedSuite', 'Tracker', 'Seat', 4, 20.5);" +
                 "INSERT INTO SoftwareLicenses (ColumnSoftwareName, Deleted) VALUES ('TrackedGone', 1);" +
                 "INSERT INTO SoftwareInventory VALUES ('TrackedSuite', 'Tracker', '1'), ('TrackedSuite', 'Tracker', '2');" +
                 "INSERT INTO TSysProductKeys (ProductKey, LicenseV, Counts, Stock, Used) VALUES ('TRACK-1', 'TrackedOS', 2, 1, 0), ('TRACK-2', 'TrackedOS', 3, 0, 1)");
        // Newlines and tabs are removed so each table row can be matched as one string of cells.
        string page = Body(Get("LicenseTracking.aspx")).Replace("\n", "").Replace("\t", "");
        // The installs cell reads 2, one for each inventory row of the suite.
        Assert.Contains("<td>TrackedSuite</td><td>Tracker</td><td>Seat</td><td>4</td><td>2</td><td>20.5</td>", page);
        Assert.DoesNotContain("TrackedGone", page);
        // The cells match two keys, stock 1 + 0 = 1, used 0 + 1 = 1 and counts 2 + 3 = 5.
        Assert.Contains("<td>TrackedOS</td><td>2</td><td>1</td><td>1</td><td>5</td>", page);
        // The page is HTML-decoded before it is compared with the invariant culture's currency
        // symbol.
        Assert.Contains("<div id=\"currency\">" + System.Globalization.CultureInfo.InvariantCulture.NumberFormat.CurrencySymbol + "</div>", WebUtility.HtmlDecode(page));
    }

    [Fact]
    public void ProductKeysAreAddedCountedFlaggedAndDeleted()
    {
        // recordid becomes the Username, serialnumber1 the key, licensev1 the LicenseV and snun
        // the description. The answer HTML-encodes the description while the table keeps it raw.
        Assert.Equal("{\"Error\":false,\"Emsg\":\"\",\"AddedRows\":[[\"Desk &amp; laptop\"]],\"Columns\":[]}",
                     Body(Get("ProductKeysActions.aspx?cmdmode=new&recordid=bob&serialnumber1=PK-NEW-1&licensev1=Win&snun=Desk%20%26%20laptop")));
        string id = site.Sql("SELECT RecordID FROM TSysProductKeys WHERE ProductKey = 'PK-NEW-1'");
        Assert.Equal("bob|Win|Desk & laptop", site.Sql("SELECT Username, LicenseV, Description FROM TSysProductKeys WHERE RecordID = " + id));

        // save sets Counts. The first savenew sets Stock 1 and Used 0. The second sends only
        // usechk=1, and Stock stays 1, giving 4|1|1.
        foreach (string url in new[] { "save&counts=4", "savenew&stockchk=1&usechk=0", "savenew&usechk=1" })
        {
            var response = Get("ProductKeysActions.aspx?cmdmode=" + url + "&recordid=" + id);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("", Body(response));
        }
        Assert.Equal("4|1|1", site.Sql("SELECT Counts, Stock, Used FROM TSysProductKeys WHERE RecordID = " + id));

        // Unlike the licence deletes, this delete removes the key's row outright.
        Assert.Equal(HttpStatusCode.OK, Get("ProductKeysActions.aspx?cmdmode=delete&recordid=" + id).StatusCode);
        Assert.Equal("0", site.Sql("SELECT COUNT(*) FROM TSysProductKeys WHERE RecordID = " + id));
    }

    [Fact]
    public void AProductKeyIsAddedWithItsFlags()
    {
        // The PostBack form with an empty __EVENTTARGET and cmdmode Searching adds a key. usechk
        // Yes stores Used 1, stockchk No stores Stock 0, and licensetype is stored as given.
        string added = Body(PostBack("ProductKeysActions.aspx", ("__EVENTTARGET", ""), ("cmdmode", "Searching"), ("usechk", "Yes"), ("stockchk", "No"), ("licensetype", "2"),
                                     ("recordid", "dave"), ("serialnumber1", "PK-FLAG-1"), ("snun", "laptop")));
        Assert.Equal("{\"Error\":false,\"Emsg\":\"\",\"AddedRows\":[[\"\\u003c/font\\u003e \\u003cfont color=\\u0027orange\\u0027\\u003eTrue\\u003c/font\\u003e \\u003cfont size=\\u00271\\u0027\\u003e\",\"dave\",\"PK-FLAG-1\",\"laptop\"," +
                     "\"\\u003cfont color=\\u0027orange\\u0027\\u003e\\u003c/font\\u003e / \\u003cfont color=\\u0027orange\\u0027\\u003eTrial\\u003c/font\\u003e - \\u003cfont color=\\u0027orange\\u0027\\u003e\\u003c/font\\u003e\"," +
                     "\"\\u003c/font\\u003e \\u003cfont color=\\u0027orange\\u0027\\u003e\\u003c/font\\u003e \\u003cfont size=\\u00271\\u0027\\u003e\"]],\"Columns\":[]}", added);
        Assert.Equal("dave|laptop|1|0|2", site.Sql("SELECT Username, Description, Used, Stock, LicenseType FROM TSysProductKeys WHERE ProductKey = 'PK-FLAG-1'"));
    }

    [Fact]
    public void ProductKeyErrorsAnswerTheirMessages()
    {
        Get("ProductKeysActions.aspx?cmdmode=new&recordid=erin&serialnumber1=PK-DUP-1&snun=first");
        // A second key with the same serial answers Error true with the duplicate message and
        // echoes newitems. The first row's description is kept.
        Assert.Equal("{\"Error\":true,\"Emsg\":\"Already exist record with the same value!\",\"AddedRows\":[[\"frank\"]],\"Columns\":[]}",
                     Body(Get("ProductKeysActions.aspx?cmdmode=new&newitems=frank&serialnumber1=PK-DUP-1&snun=second")));
        Assert.Equal("first", site.Sql("SELECT group_concat(Description) FROM TSysProductKeys WHERE ProductKey = 'PK-DUP-1'"));
        // Without serialnumber1 the database's NOT NULL failure text comes back in the body.
        Assert.Contains("NOT NULL constraint failed: TSysProductKeys.ProductKey", Body(Get("ProductKeysActions.aspx?cmdmode=new&recordid=erin&licensev1=Win")));

        string id = site.Sql("SELECT RecordID FROM TSysProductKeys WHERE ProductKey = 'PK-DUP-1'");
        // A non-numeric counts value fails with 500 and exactly the format message.
        var count = Get("ProductKeysActions.aspx?cmdmode=save&recordid=" + id + "&counts=many");
        Assert.Equal(HttpStatusCode.InternalServerError, count.StatusCode);
        Assert.Equal("Input string was not in a correct format.", Body(count));
        // savenew without either flag also fails with status 500.
        Assert.Equal(HttpStatusCode.InternalServerError, Get("ProductKeysActions.aspx?cmdmode=savenew&recordid=" + id).StatusCode);

        // A non-numeric licensetype answers Error true with the format message, and no row is
        // added for that serial.
        Assert.Equal("{\"Error\":true,\"Emsg\":\"Input string was not in a correct format.\",\"AddedRows\":[[\"gail\"]],\"Columns\":[]}",
                     Body(PostBack("ProductKeysActions.aspx", ("__EVENTTARGET", ""), ("cmdmode", "Searching"), ("licensetype", "pro"), ("newitems", "gail"), ("serialnumber1", "PK-NOT-1"))));
        Assert.Equal("0", site.Sql("SELECT COUNT(*) FROM TSysProductKeys WHERE ProductKey = 'PK-NOT-1'"));
    }

    [Fact]
    public void TheLicenceKeyPageShowsTheStoredKeyAndRefusesEveryPostedKey()
    {
        // SETTINGS is rewritten in the finally block to one row with an empty key and UpdateCheck
        // 0, whatever this test leaves behind.
        site.Sql("UPDATE SETTINGS SET LICENSEKEY = 'STORED-KEY'");
        try
        {
            Assert.Matches("<textarea[^>]*name=\"licensekey\"[^>]*>\\s*STORED-KEY</textarea>", Body(Get("LicenseSaveKey.aspx")));
            // A posted key is answered with Error true and "Invalid licensekey!", and the stored
            // key is left as it was.
            var posted = PostBack("LicenseSaveKey.aspx", ("licensekey", "AAAA-BBBB-CCCC-DDDD"));
            Assert.Equal("{\"Error\":true,\"Emsg\":\"Invalid licensekey!\",\"AddedRows\":[],\"Columns\":[]}", Body(posted));
            Assert.Equal("STORED-KEY", site.Sql("SELECT LICENSEKEY FROM SETTINGS"));

            // With no SETTINGS row the page fails with 500, and the body starts with "There is no
            // row at position 0."
            site.Sql("DELETE FROM SETTINGS");
            var missing = Get("LicenseSaveKey.aspx");
            Assert.Equal(HttpStatusCode.InternalServerError, missing.StatusCode);
            Assert.StartsWith("There is no row at position 0.", Body(missing));
        }
        finally { site.Sql("DELETE FROM SETTINGS; INSERT INTO SETTINGS (LICENSEKEY, UpdateCheck) VALUES ('', 0)"); }
    }
}
