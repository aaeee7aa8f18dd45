/*
 * Drives the asset details, edit, list, user, thumbnail, ping and rescan pages over HTTP and
 * checks the HTML by patterns and the stored rows through site.Sql. Each test seeds its own
 * assets, mostly with ids in the 400s. Tests that change shared settings (WebOptions,
 * uws_preferences, ActionsPath) put the old value back in a finally block, so later tests see the
 * defaults. Upload copies a page's hidden fields into a multipart post so that a document is sent
 * the way the page's own form would send it.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

[Collection("site")]
public class AssetTests
{
    readonly Site site;
    public AssetTests(Site site) { this.site = site; }

    /// <summary>
    /// Throws on a non-success status, unlike Send, which hands back any response so that its
    /// status code can be checked.
    /// </summary>
    string Get(string url) { return site.Session().GetStringAsync(url).Result; }

    HttpResponseMessage Send(string url) { return site.Session().GetAsync(url).Result; }

    static string Body(HttpResponseMessage response) { return response.Content.ReadAsStringAsync().Result; }

    /// <summary>Posts the details page's form back with the given fields and, when named, a file.</summary>
    static HttpResponseMessage Upload(HttpClient client, string url, string file, byte[] content, params (string, string)[] fields)
    {
        // The page is fetched first so that its hidden inputs can be sent back with the post.
        string page = client.GetStringAsync(url).Result;
        var form = new MultipartFormDataContent();
        // The pattern only matches hidden inputs written with type, name, id and value in that
        // order. An input written any other way is not copied.
        foreach (Match m in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            form.Add(new StringContent(WebUtility.HtmlDecode(m.Groups[2].Value)), m.Groups[1].Value);
        form.Add(new StringContent(""), "action");
        foreach (var (name, value) in fields) form.Add(new StringContent(value), name);
        if (file != null) form.Add(new ByteArrayContent(content), "ctl00$assethead$fileup", file);
        return client.PostAsync(url, form).Result;
    }

    HttpResponseMessage Action(string url, params (string, string)[] fields) => Site.Post(site.Session(), url, fields);

    [Fact]
    public void DetailsOfAWindowsAssetShowItsSectionsButNotTheLicensedOnes()
    {
        // The two events share id 4625, and the second one is newer. AssetType -1 is a Windows
        // asset.
        site.Sql("INSERT INTO tblAssets (AssetID, AssetName, AssetType, IPAddress, vmFriendlyName, SSHFingerprint) VALUES (401, 'winbox', -1, '10.4.0.1', 'hyper-v', '');" +
                 "INSERT INTO tblEventLog VALUES ('2024-05-05 10:00:00', 401, 4625, 'logon failed'), ('2024-05-05 11:00:00', 401, 4625, 'logon failed again');" +
                 "INSERT INTO tblADGroups (id, name, isgroup, PATH) VALUES (401, 'Winadmins', 1, 'CORP'); INSERT INTO tblAssetgroups VALUES (401, 401);" +
                 "INSERT INTO tblWarranty VALUES (401, 'Acme care', '2024-01-01', '2027-01-01'); INSERT INTO tblSqlServers VALUES (401, 'MSSQLSERVER', '15.0');" +
                 "INSERT INTO tblAssetDisks VALUES (401, 'C:', 100, 40); INSERT INTO tblAssetErrors VALUES (401, 'WMI access denied', '2024-05-05');");
        var client = site.Session();
        client.GetStringAsync("Default.aspx").Wait();
        string page = client.GetStringAsync("AssetDetails.aspx?AssetID=401&id=401").Result;
        Assert.Matches("<title>\\s*winbox\\s*</title>", page);
        // The event list shows the newer event first.
        Assert.Matches("(?s)id=\"ctl00_assethead_events\".*<td>logon failed again</td>.*<td>logon failed</td>", page);
        // The per-event-id summary counts both 4625 rows as 2.
        Assert.Matches("(?s)id=\"ctl00_assethead_events1comp\".*<td>4625</td><td>2</td>", page);
        Assert.Matches("(?s)id=\"ctl00_assethead_groups\".*Winadmins", page);
        Assert.Matches("(?s)id=\"ctl00_assethead_warranty\".*Acme care", page);
        Assert.Matches("(?s)id=\"ctl00_diskspace\".*<td>C:</td>", page);
        Assert.Matches("(?s)id=\"ctl00_ipmac\".*<td>10.4.0.1</td>", page);
        // The marker comes from the row in tblAssetErrors.
        Assert.Contains("id=\"haserrors\"", page);
        Assert.Contains("id=\"actionpath\">actions/<", page);
        // Freeware: no SQL Server instances, no Hyper-V host or guests; no SSH fingerprint: no disks of its own
        foreach (string section in new[] { "sqlservers", "hypervhost", "hypervguests", "harddisks", "partitions", "snmpinterfaces" })
            Assert.DoesNotContain("_" + section + "\"", page);
        Assert.DoesNotContain("id=\"assetdashboard\"", page);
    }

    [Fact]
    public void DetailsOfOtherAssetsShowInterfacesTonersAndDisksOrPartitions()
    {
        // 402 is type 13 and 403 is type 16, and both have an SSH fingerprint.
        site.Sql("INSERT INTO tblAssets (AssetID, AssetName, AssetType, IPAddress, SSHFingerprint) VALUES (402, 'macbox', 13, '10.4.0.2', 'aa:bb'), (403, 'printbox', 16, '10.4.0.3', 'cc:dd');" +
                 "INSERT INTO tblAssetDisks VALUES (402, 'disk0s2', 500, 100), (403, 'flash', 8, 1); INSERT INTO tblToners VALUES (403, 'Black', 40);" +
                 "INSERT INTO tblNetwork VALUES (403, 'eth0', '10.4.0.3', '00:11:22:33:44:55');");
        string mac = Get("AssetDetails.aspx?AssetID=402&id=402");
        // For 402, the disk rows show as partitions, with no hard-disk section and no event
        // section.
        Assert.Matches("(?s)id=\"ctl00_assethead_partitions\".*disk0s2", mac);
        Assert.Matches("(?s)id=\"ctl00_ipmac\".*<td>10.4.0.2</td>", mac);
        Assert.DoesNotContain("_harddisks\"", mac);
        Assert.DoesNotContain("_events\"", mac);
        string printer = Get("AssetDetails.aspx?AssetID=403&id=403");
        // For 403, the same kind of disk row shows as a hard disk, next to toners and SNMP
        // interfaces, with no IP/MAC section and no partitions.
        Assert.Matches("(?s)id=\"ctl00_assethead_harddisks\".*flash", printer);
        Assert.Matches("(?s)id=\"ctl00_toners\".*<td>Black</td><td>40</td>", printer);
        Assert.Matches("(?s)id=\"ctl00_snmpinterfaces\".*eth0", printer);
        Assert.DoesNotContain("_ipmac\"", printer);
        Assert.DoesNotContain("_partitions\"", printer);
    }

    [Fact]
    public void TheAssetDashboardOptionShowsOnWindowsAssets()
    {
        // The dashboard flag is shared by every test, so it is set back to 0 in finally even when
        // the assertion fails.
        site.Sql("INSERT INTO tblAssets (AssetID, AssetName, AssetType) VALUES (404, 'dashbox', -1); UPDATE WebOptions SET AssetDashboard = 1;");
        try { Assert.Contains("id=\"assetdashboard\"", Get("AssetDetails.aspx?AssetID=404&id=404")); }
        finally { site.Sql("UPDATE WebOptions SET AssetDashboard = 0"); }
    }

    [Fact]
    public void AnUnknownAssetAnswersTheErrorPage()
    {
        // An asset id without a row gives the error page, which embeds the message of the missing
        // first data row.
        var response = Send("AssetDetails.aspx?AssetID=4999&id=4999");
        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Contains("The error that caused this bug: \"There is no row at position 0.", Body(response));
    }

    [Fact]
    public void TheEditPageIsMarkedAsEditingAndANewAssetGetsItsHeader()
    {
        // 405 is an AD group (isgroup 1) and 406 is not.
        site.Sql("INSERT INTO tblAssets (AssetID, AssetName, AssetType) VALUES (405, 'editbox', 16);" +
                 "INSERT INTO tblADGroups (id, name, isgroup, PATH) VALUES (405, 'Edit group', 1, 'CORP'), (406, 'Edit OU', 0, 'CORP');");
        // For printer asset 405, the edit page shows printer.png, the type 16 option and group 405
        // but not 406. The new-asset page does show 406.
        string edit = Get("EditAsset.aspx?ASSETID=405");
        Assert.Contains("id=\"editing\"", edit);
        Assert.Contains("<img id=\"assetimage\" src=\"printer.png\"", edit);
        Assert.Contains("value=\"405\" /> Edit group", edit);
        Assert.DoesNotContain("Edit OU", edit);
        Assert.Contains("<option value=\"16\">Printer</option>", edit);
        string create = Get("EditAsset.aspx?ACTION=NEW");
        Assert.Matches("<title>\\s*New asset\\s*</title>", create);
        Assert.Contains("value=\"406\" /> Edit OU", create);
        // The editing marker is on the edit page only, not on the details page.
        Assert.DoesNotContain("id=\"editing\"", Get("AssetDetails.aspx?AssetID=405&id=405"));
    }

    string Assets(string query)
    {
        // column1=SORTDOM filters on the domain, so only the three rows seeded in the next test
        // are counted.
        return Get("AssetDetails.aspx?action=GetAssets&column1=SORTDOM&" + query);
    }

    [Fact]
    public void TheAssetListIsFilteredSortedAndPaged()
    {
        site.Sql("INSERT INTO tblAssets (AssetID, AssetName, AssetType, Domain, IPAddress, FirstSeen) VALUES (411, 'bravo', -1, 'SORTDOM', '10.4.1.1', '2024-05-05 10:20:00'), (412, 'alpha', 16, 'SORTDOM', '10.4.1.2', NULL), (413, 'charlie', 13, 'SORTDOM', '10.4.1.3', '2023-01-01');");
        string desc = Assets("iDisplayLength=2&iDisplayStart=1&selectedAssets=0&assetType=desc");
        Assert.StartsWith("{\"Error\":false,\"Emsg\":\"3\",\"AddedRows\":[[\"413\",", desc);
        Assert.Matches("(?s)^[^\\]]*charlie.*\\],\\[\"411\",.*bravo[^\\]]*\\]\\],\"Columns\":\\[\\]}$", desc);
        // FirstSeen 2024-05-05 10:20:00 comes out as 05/05/2024 10:20, and type -1 gets
        // windows.png.
        Assert.Contains("[\"411\",\"\",\"bravo\",\"SORTDOM\",\"\",\"windows.png\",\"\",\"\",\"10.4.1.1\",\"\",\"\",\"\",\"05/05/2024 10:20\",\"\",\"\"]", desc);
        Assert.Matches("\\[\\[\"412\",[^\\]]*\\]\\]", Assets("iDisplayLength=2&iDisplayStart=2&selectedAssets=0&assetType=desc"));
        // selectedAssets=10 ascending puts 412, which has no FirstSeen, before 413 from 2023.
        Assert.Matches("\\[\\[\"412\",[^\\]]*\\],\\[\"413\",", Assets("iDisplayLength=2&iDisplayStart=1&selectedAssets=10&assetType=asc"));
        // The column3 filter "Print" leaves only 412, the type 16 asset, so the count is 1.
        Assert.StartsWith("{\"Error\":false,\"Emsg\":\"1\",\"AddedRows\":[[\"412\",", Assets("iDisplayLength=5&iDisplayStart=1&column3=Print"));
    }

    [Fact]
    public void TheAssetListAnswersItsErrors()
    {
        // iDisplayStart 0 gives the start record (0 - 1) × 10 = -10, which is answered as a JSON
        // error and not as a 500.
        Assert.StartsWith("{\"Error\":true,\"Emsg\":\"nAssetGetAssetsJson The StartRecord value of -10 is invalid", Assets("iDisplayLength=10&iDisplayStart=0"));
        // Without column1 and iDisplayLength, the request fails with a 500.
        Assert.Equal(HttpStatusCode.InternalServerError, Send("AssetDetails.aspx?action=GetAssets&iDisplayStart=1").StatusCode);
    }

    [Fact]
    public void RescanSetsTheUserSpaceAndSuppressMarksTheAssets()
    {
        site.Sql("INSERT INTO tblAssets (AssetID, AssetName) VALUES (421, 'space1'), (422, 'space2');");
        // selectedassets maps asset ids to a user space. The C# literal "D:\\\\data" is the JSON
        // text D:\\data, which is stored as D:\data. An empty value leaves UserSpace empty.
        Assert.Equal("", Get("AssetDetails.aspx?action=Rescan&selectedassets=" + Uri.EscapeDataString("{\"421\":\"D:\\\\data\",\"422\":\"\"}")));
        // Suppress marks only the listed asset 422, and 421 stays 0.
        Assert.Equal("", Get("AssetDetails.aspx?action=Suppress&selectedassets=" + Uri.EscapeDataString("{\"422\":\"\"}")));
        Assert.Equal("421|D:\\data|0 422||1", site.Sql("SELECT group_concat(AssetID || '|' || IFNULL(UserSpace, '') || '|' || Suppressed, ' ') FROM tblAssets WHERE AssetID IN (421, 422)"));
    }

    [Fact]
    public void HidingTheBarGoesBackToTheInventory()
    {
        // ahaid makes the page redirect (302) to the inventory module.
        var response = Send("AssetDetails.aspx?ahaid=1");
        Assert.Equal(HttpStatusCode.Found, response.StatusCode);
        Assert.Equal("/Default.aspx?module=Inventory", response.Headers.Location.OriginalString);
    }

    [Fact]
    public void CommentsAreAddedOnPostBackAndDeleted()
    {
        var added = Action("AssetDetails.aspx?id=431", ("action", "AddComment"), ("txtComment", "new disk"));
        // The reply is a JSON array holding the date, the text, the user and the new comment id.
        // With no sign-in, the user is Anonymous.
        Assert.Matches("^\\[\"\\d\\d/\\d\\d/\\d{4} \\d\\d:\\d\\d\",\"new disk\",\"Anonymous\",\"\\d+\"\\]$", Body(added));
        string id = Regex.Match(Body(added), "\"(\\d+)\"\\]$").Groups[1].Value;
        Assert.Equal("431|new disk|Anonymous", site.Sql("SELECT AssetID || '|' || Comment || '|' || AddedBy FROM tblAssetComments WHERE CommentID = " + id));
        // The same action as a GET adds nothing, so the count stays 1.
        Get("AssetDetails.aspx?action=AddComment&id=431&txtComment=ignored");
        Assert.Equal("1", site.Sql("SELECT COUNT(*) FROM tblAssetComments WHERE AssetID = 431"));
        Assert.Equal("", Get("AssetDetails.aspx?action=DeleteComment&CommentID=" + id));
        Assert.Equal("0", site.Sql("SELECT COUNT(*) FROM tblAssetComments WHERE AssetID = 431"));
    }

    [Theory]
    [InlineData("AddComment&id=x&txtComment=a")]
    [InlineData("DeleteComment&CommentID=x")]
    [InlineData("SaveContent&idDetails=x")]
    public void ACommentOrContentActionWithABadIdAnswers500(string action)
    {
        // Each non-numeric id fails parsing, and the reply is a 500 whose whole body is the
        // FormatException message.
        var response = Action("AssetDetails.aspx?action=" + action);
        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Equal("Input string was not in a correct format.", Body(response));
    }

    [Fact]
    public void ADocumentIsUploadedDownloadedAndDeleted()
    {
        site.Sql("INSERT INTO tblAssets (AssetID, AssetName, AssetType) VALUES (441, 'docbox', 16)");
        var client = site.Session();
        byte[] content = System.Text.Encoding.UTF8.GetBytes("minutes of the meeting");
        // The stored file takes the name typed in txtdocname plus the uploaded file's extension:
        // "minutes" with notes.txt gives minutes.txt.
        string answer = Body(Upload(client, "AssetDetails.aspx?AssetID=441&id=441", "notes.txt", content, ("ctl00$assethead$txtdocname", "minutes")));
        // The reply wraps a JSON array in <root>, and its third value is the 36-character GUID
        // that names the folder under attachements.
        Match m = Regex.Match(answer, "^<root>\\[\"441\",\"minutes.txt\",\"([0-9a-f-]{36})\",\"Anonymous\",\"[0-9/: ]+\"\\]</root>$");
        Assert.True(m.Success, answer);
        string guid = m.Groups[1].Value, file = Path.Combine(site.Web, "attachements", guid, "minutes.txt");
        Assert.Equal(content, File.ReadAllBytes(file));
        Assert.Equal("441|minutes.txt|Anonymous", site.Sql("SELECT AssetID || '|' || filename || '|' || UploadedBy FROM tblAssetDocuments WHERE guidname = '" + guid + "'"));
        var download = Send("AssetDetails.aspx?action=downloadDocument&guidname=" + guid + "&id=441");
        // The download is sent as an attachment under the stored name, and its bytes match the
        // upload.
        Assert.Equal("attachment; filename=minutes.txt", download.Content.Headers.ContentDisposition.ToString());
        Assert.Equal(content, download.Content.ReadAsByteArrayAsync().Result);
        // Deleting removes both the file on disk and the tblAssetDocuments row.
        Assert.Equal("", Get("AssetDetails.aspx?action=DeleteDocument&guidname=" + guid + "&id=441"));
        Assert.False(File.Exists(file));
        Assert.Equal("0", site.Sql("SELECT COUNT(*) FROM tblAssetDocuments WHERE guidname = '" + guid + "'"));
    }

    [Fact]
    public void AnUploadOfAForbiddenTypeOrOfNoFileGoesBackWithTheError()
    {
        site.Sql("INSERT INTO tblAssets (AssetID, AssetName, AssetType) VALUES (442, 'nodocbox', 16)");
        var exe = Upload(site.Session(), "AssetDetails.aspx?AssetID=442&id=442", "tool.exe", new byte[] { 1 });
        Assert.Equal(HttpStatusCode.Found, exe.StatusCode);
        Assert.Contains("page=Assets&error=You cannot upload this type of file: .exe. Contact with your system administrator for more details.&id=442", exe.Headers.Location.OriginalString);
        var none = Upload(site.Session(), "AssetDetails.aspx?AssetID=442&id=442", null, null);
        Assert.Contains("page=Assets&error=File cannot be uploaded.&id=442", none.Headers.Location.OriginalString);
        Assert.Equal("0", site.Sql("SELECT COUNT(*) FROM tblAssetDocuments WHERE AssetID = 442"));
    }

    [Fact]
    public void ADownloadOfAnUnknownOrMissingDocumentAnswersItsError()
    {
        // A GUID with no row answers 500 with the fixed text below.
        var unknown = Send("AssetDetails.aspx?action=downloadDocument&guidname=nothing&id=443");
        Assert.Equal(HttpStatusCode.InternalServerError, unknown.StatusCode);
        Assert.Equal("Asset Document Download issue", Body(unknown));
        // A row whose file does not exist on disk redirects to the asset's details page instead.
        site.Sql("INSERT INTO tblAssetDocuments (AssetID, filename, guidname) VALUES (443, 'gone.txt', 'gone')");
        var missing = Send("AssetDetails.aspx?action=downloadDocument&guidname=gone&id=443");
        Assert.Equal(HttpStatusCode.Found, missing.StatusCode);
        Assert.EndsWith("Default.aspx?module=Inventory&page=AssetDetails&id=443", missing.Headers.Location.OriginalString);
    }

    [Fact]
    public void DetailSectionsAreSavedAndLinkedToGroupsOnce()
    {
        site.Sql("INSERT INTO tblAssetDetails (idDetails, Name) VALUES (451, 'Location'), (452, 'Owner')");
        Assert.Equal("[\"True\"]", Get("AssetDetails.aspx?action=DetailGetData&idDetail=451"));
        // SaveContent sets Saved only for detail 451, so 452 reads 0.
        Assert.Equal("", Get("AssetDetails.aspx?action=SaveContent&idDetails=451"));
        Assert.Equal("1|0", site.Sql("SELECT group_concat(Saved IS NOT NULL, '|') FROM tblAssetDetails WHERE idDetails IN (451, 452)"));
        string data = "{\"451\":\"a\",\"452\":\"b\"}";
        // Two saves with group lists 7,8 and 8,9 leave each detail linked to 7, 8 and 9 once, so
        // the shared group 8 is not stored twice.
        Assert.Equal(HttpStatusCode.OK, Action("AssetDetails.aspx", ("action", "DetailsSaveData"), ("selectedGroup", "7,8"), ("data", data)).StatusCode);
        Action("AssetDetails.aspx", ("action", "DetailsSaveData"), ("selectedGroup", "8,9"), ("data", data));
        // The inner ORDER BY fixes the order that group_concat joins in.
        Assert.Equal("451:7 451:8 451:9 452:7 452:8 452:9", site.Sql("SELECT group_concat(idDetails || ':' || idGroup, ' ') FROM (SELECT * FROM tblAssetDetailsGroups WHERE idDetails IN (451, 452) ORDER BY idDetails, idGroup)"));
        Assert.Equal("[\"False\"]", Get("AssetDetails.aspx?action=DetailGetData&idDetail=451"));
        // A data field that is not JSON makes the save fail with a 500.
        var bad = Action("AssetDetails.aspx", ("action", "DetailsSaveData"), ("selectedGroup", "7"), ("data", "not json"));
        Assert.Equal(HttpStatusCode.InternalServerError, bad.StatusCode);
    }

    [Fact]
    public void ANewAssetIsCreatedWithItsDetailsAndGroups()
    {
        // The new asset is saved with its name, IP, type 16, lock flag, custom fields and two
        // group mappings, then redirected to its edit page.
        var response = Site.PostBack(site.Session(), "EditAsset.aspx?ACTION=NEW", ("ASSETNAME", "newprinter"), ("IPADDRESS", "10.4.6.1"), ("assettype", "16"), ("isLocked", "yes"),
            ("mappings", "461,462"), ("Manufacturer", "HP"), ("Serial number", "SN461"), ("Installation date", "05/05/2024"), ("BIOS Sign", "yes"));
        Assert.Equal(HttpStatusCode.Found, response.StatusCode);
        string id = site.Sql("SELECT AssetID FROM tblAssets WHERE AssetName = 'newprinter'");
        Assert.Equal("/EditAsset.aspx?ASSETID=" + id, response.Headers.Location.OriginalString);
        // Username becomes the IP followed by _other, LOCKED becomes 1 from "yes", and the serial
        // number goes to KEY_.
        Assert.Equal("10.4.6.1|16|1|10.4.6.1_other|SN461", site.Sql("SELECT IPAddress || '|' || CUSTOMTYPEID || '|' || LOCKED || '|' || Username || '|' || KEY_ FROM tblAssets WHERE AssetID = " + id));
        // The date 05/05/2024 is stored as 2024-05-05 00:00:00, BIOS Sign "yes" gives 1, and the
        // BIOS Updated field that was not posted gives 0.
        Assert.Equal("HP|2024-05-05 00:00:00|1|0", site.Sql("SELECT Manufacturer || '|' || InstallDate || '|' || BiosSign || '|' || BiosUpdated FROM AssetCustom WHERE AssetID = " + id));
        Assert.Equal("461 462", site.Sql("SELECT group_concat(groupid, ' ') FROM tblAssetgroups WHERE assetid = " + id));
    }

    [Fact]
    public void AnAssetIsSavedAndItsGroupsShowOnItsPages()
    {
        site.Sql("INSERT INTO tblAssets (AssetID, AssetName, AssetType) VALUES (471, 'oldname', 16); INSERT INTO AssetCustom (AssetID, Manufacturer, WLANSSID) VALUES (471, 'Old', 'wifi');" +
                 "INSERT INTO tblADGroups (id, name, isgroup, PATH) VALUES (471, 'Saved group', 1, 'CORP');");
        // mappings "471,0" and PASSETMAP 401 go with the asset's new values.
        var response = Site.PostBack(site.Session(), "EditAsset.aspx?ASSETID=471", ("ASSETNAME", "newname"), ("IPADDRESS", "10.4.7.1"), ("assettype", "other"),
            ("Serial number", "S9"), ("Asset tag", "T9"), ("Manufacturer", "Canon"), ("System type", "x64"), ("mappings", "471,0"), ("PASSETMAP", "401"));
        Assert.Equal(HttpStatusCode.Found, response.StatusCode);
        Assert.Equal("/EditAsset.aspx?ASSETID=471", response.Headers.Location.OriginalString);
        // With a serial number and an asset tag, Username becomes S9_T9_other. The type text
        // "other" is stored as is.
        Assert.Equal("newname|10.4.7.1|other|S9_T9_other", site.Sql("SELECT AssetName || '|' || IPAddress || '|' || CUSTOMTYPEID || '|' || Username FROM tblAssets WHERE AssetID = 471"));
        // WLANSSID is not posted, so its old value 'wifi' is cleared.
        Assert.Equal("Canon||x64", site.Sql("SELECT Manufacturer || '|' || WLANSSID || '|' || SystemType FROM AssetCustom WHERE AssetID = 471"));
        // PASSETMAP is stored as the asset's parent in tblAssetRelations.
        Assert.Equal("401", site.Sql("SELECT group_concat(parentassetid) FROM tblAssetRelations WHERE assetid = 471"));
        Assert.Matches("(?s)id=\"ctl00_assethead_assetgroups\".*<td>Saved group</td>", Get("EditAsset.aspx?ASSETID=471"));
        Assert.Matches("(?s)id=\"ctl00_assethead_groups\".*<td>Saved group</td>", Get("AssetDetails.aspx?AssetID=471&id=471"));
    }

    [Theory]
    [InlineData("dd/MM/yy", "dd/mm/y")]
    [InlineData("yyyy/MM/dd", "yy/mm/dd")]
    public void TheDatePickerWritesDatesInTheUsersFormat(string format, string picker)
    {
        // The page is requested once before the preference is read, so the value kept for
        // restoring is the one in place after the page has run.
        Get("EditAsset.aspx?ACTION=NEW");
        string before = site.Sql("SELECT DateFormat FROM uws_preferences WHERE UserLogin = 'Anonymous\\Anonymous'");
        site.Sql("UPDATE uws_preferences SET DateFormat = '" + format + "'");
        // The .NET pattern is rewritten for the date picker: yy becomes y, yyyy becomes yy and MM
        // becomes mm, for example dd/MM/yy gives dd/mm/y.
        try { Assert.Contains("<span id=\"dateformat\">" + picker + "</span>", Get("EditAsset.aspx?ACTION=NEW")); }
        finally { site.Sql("UPDATE uws_preferences SET DateFormat = '" + before + "'"); }
    }

    [Fact]
    public void SavingWithoutAnAssetIdAnswersTheErrorPage()
    {
        // Without ASSETID in the query, the postback answers the error page and stores no row.
        var response = Site.PostBack(site.Session(), "EditAsset.aspx", ("ASSETNAME", "lost"));
        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Equal("0", site.Sql("SELECT COUNT(*) FROM tblAssets WHERE AssetName = 'lost'"));
    }

    [Fact]
    public void TheAssetListPageShowsEveryAsset()
    {
        site.Sql("INSERT INTO tblAssets (AssetID, AssetName, AssetType, Domain) VALUES (481, 'listed', -1, 'LISTDOM')");
        Assert.Matches("(?s)<td>481</td>.*<td>listed</td><td>LISTDOM</td>", Get("Assets.aspx"));
    }

    [Fact]
    public void TheUserPageShowsAUserAndTheComputersItUses()
    {
        site.Sql("INSERT INTO tblADusers VALUES ('jdoe', 'CORP', 'John Doe'); INSERT INTO tblAssets (AssetID, AssetName, Username, Userdomain) VALUES (491, 'jdoe-pc', 'jdoe', 'CORP');");
        string page = Get("User.aspx?id=jdoe&domain=CORP");
        Assert.Matches("<title>\\s*CORP/jdoe\\s*</title>", page);
        Assert.Contains("<td>jdoe</td><td>CORP</td><td>John Doe</td>", page);
        Assert.Contains("<td>491</td><td>jdoe-pc</td>", page);
        Assert.Contains("id=\"actionpath\">actions/<", page);
        // A user without a tblADusers row still gets a row, with an empty full name.
        Assert.Contains("<td>nobody</td><td>CORP</td><td>&nbsp;</td>", Get("User.aspx?id=nobody&domain=CORP"));
        // An empty actions path must not break the page. The shared value is put back in finally.
        site.Sql("UPDATE ActionsPath SET path = ''");
        try { Assert.Contains("<td>jdoe</td><td>CORP</td><td>John Doe</td>", Get("User.aspx?id=jdoe&domain=CORP")); }
        finally { site.Sql("UPDATE ActionsPath SET path = 'actions/'"); }
    }

    [Fact]
    public void AThumbnailIsAJpegOfTheUploadedImage()
    {
        string folder = Path.Combine(site.Web, "Files", "Uploads", "pics");
        Directory.CreateDirectory(folder);
        // a 4x2 bitmap: the thumbnail's longer side becomes the height asked for
        var bmp = new List<byte> { (byte)'B', (byte)'M' };
        foreach (int v in new[] { 54 + 24, 0, 54, 40, 4, 2 }) bmp.AddRange(BitConverter.GetBytes(v));
        // One colour plane and 24 bits per pixel, as two 16-bit little-endian values.
        bmp.AddRange(new byte[] { 1, 0, 24, 0 });
        // The remaining 24 bytes of the info header are all zero, followed by the 24 pixel bytes:
        // 2 rows of 4 pixels × 3 bytes, and 12 bytes per row needs no padding.
        bmp.AddRange(new byte[24 + 24]);
        // The file keeps a .jpg name although its content is a bitmap.
        File.WriteAllBytes(Path.Combine(folder, "photo.jpg"), bmp.ToArray());
        // height=2 scales the longer side, 4, to 2 and so halves the image to 2 × 1.
        var response = Send("ls.modules/Thumbnail.aspx?file=pics&fileName=photo&height=2");
        byte[] jpeg = response.Content.ReadAsByteArrayAsync().Result;
        Assert.Equal("image/jpeg", response.Content.Headers.ContentType.MediaType);
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpeg.Take(2));
        // Looks for the SOF0 marker FF C0, stopping 9 bytes short of the end so that jpeg[i + 8]
        // stays in range.
        int sof = Enumerable.Range(0, jpeg.Length - 9).First(i => jpeg[i] == 0xFF && jpeg[i + 1] == 0xC0);
        // In SOF0, bytes 5–6 hold the height and bytes 7–8 the width, so (1, 2) is the 2 × 1
        // thumbnail.
        Assert.Equal((1, 2), (jpeg[sof + 5] << 8 | jpeg[sof + 6], jpeg[sof + 7] << 8 | jpeg[sof + 8]));
        // A missing file and a folder path that climbs out of Uploads both give an empty body.
        Assert.Empty(Send("ls.modules/Thumbnail.aspx?file=pics&fileName=none&height=2").Content.ReadAsByteArrayAsync().Result);
        Assert.Empty(Send("ls.modules/Thumbnail.aspx?file=../../App_Data&fileName=photo&height=2").Content.ReadAsByteArrayAsync().Result);
    }

    [Fact]
    public void PingAnswersWhetherTheAssetReplies()
    {
        site.Sql("INSERT INTO AssetTypes (TypeID, Type) VALUES (4999, 'Domain');" +
                 "INSERT INTO tblAssets (AssetID, AssetName, AssetType, IPAddress) VALUES (495, '127.0.0.1', -1, ''), (496, 'no-such-host.invalid', -1, '127.0.0.1'), (497, 'no-such-host.invalid', 4999, '127.0.0.1');");
        Assert.Equal("{\"Status\":1}", Get("ping.aspx?ip=495"));
        // 496 does not answer although its IP is local, so for a type -1 asset the name is pinged.
        // For the 'Domain' type asset 497, the IP is pinged and it answers.
        Assert.Equal("{\"Status\":0}", Get("ping.aspx?ip=496"));
        Assert.Equal("{\"Status\":1}", Get("ping.aspx?ip=497"));
    }

    [Fact]
    public void RescanQueuesTheAssetsOfAReport()
    {
        // The report's SQL selects both SCANDOM assets, so the reply counts 2 hosts queued,
        // although 499 has no IP.
        site.Sql("INSERT INTO tblAssets (AssetID, AssetName, Domain, IPAddress) VALUES (498, 'scan1', 'SCANDOM', '10.4.9.1'), (499, 'scan2', 'SCANDOM', '');" +
                 "INSERT INTO newreports VALUES (498, 'Scan domain', 'SELECT AssetName FROM tblAssets WHERE Domain = ''SCANDOM''')");
        Assert.Equal("{\"Error\":false,\"Emsg\":\"\",\"AddedRows\":[[\"2\",\"host(s) successfully added to scan queue.\"]],\"Columns\":[]}", Get("Rescan.aspx?report=498&rtype=assets"));
        // Asset 498 is queued with scantype 2, its IP as tempip and processing 0.
        Assert.Equal("498|2|10.4.9.1|0", site.Sql("SELECT assetid || '|' || scantype || '|' || tempip || '|' || processing FROM tblScanToProcess WHERE assetid IN (498, 499)"));
    }
}
