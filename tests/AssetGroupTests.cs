/*
 * Drives the site's asset-mapping tree, asset-group, group-picker, user-group and icon pages over
 * HTTP and checks both the replies and the rows they leave in the database. Each test seeds rows
 * through site.Sql with ids or name prefixes of its own (map-, 1010, 9301 and so on), so rows left
 * by other tests do not match its queries. Tests that count whole tables first empty them. JSON
 * replies share one shape, read by Rows and Error: an Error flag, an Emsg text and an AddedRows
 * array of rows.
 */
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// xUnit does not run classes of one collection in parallel, so no other test of the collection
/// changes the shared database while a test here reads it.
/// </summary>
[Collection("site")]
public class AssetGroupTests
{
    readonly Site site;
    /// <summary>
    /// The Site instance is handed in by xUnit for the "site" collection, so every test here talks
    /// to the same site and database.
    /// </summary>
    public AssetGroupTests(Site site) { this.site = site; }

    /// <summary>
    /// GetStringAsync throws when the status is not a success code, so a test that calls Get fails
    /// on a 500 reply instead of reading the error page.
    /// </summary>
    string Get(string url) => site.Session().GetStringAsync(url).Result;

    /// <summary>
    /// The body must be JSON; a non-JSON reply makes JsonDocument.Parse throw and fails the test.
    /// </summary>
    JsonElement Json(string url) => JsonDocument.Parse(Get(url)).RootElement;

    /// <summary>Posts the fields as a postback of a page without a form of its own.</summary>
    HttpResponseMessage Post(string url, params (string, string)[] fields) => Site.Post(site.Session(), url, fields);

    /// <summary>
    /// Reads the body whatever the status, so tests can look at the text of 500 replies.
    /// </summary>
    static string Text(HttpResponseMessage response) => response.Content.ReadAsStringAsync().Result;

    /// <summary>The AddedRows of a reply, a row's values joined by '|', rows by " / ".</summary>
    static string Rows(JsonElement reply) =>
        string.Join(" / ", reply.GetProperty("AddedRows").EnumerateArray().Select(r => string.Join("|", r.EnumerateArray().Select(v => v.ToString()))));

    static string Error(JsonElement reply) => reply.GetProperty("Error").GetBoolean() ? reply.GetProperty("Emsg").GetString() : "";

    /// <summary>
    /// Tests append an action name and its query parameters to this prefix.
    /// </summary>
    const string Mapping = "AssetmappingActions.aspx?actionid=";

    [Fact]
    public void TheTreeListsNodesByQueryTypeAndPageWithTheViews()
    {
        site.Sql("DELETE FROM tsysviews; DELETE FROM tsysassetmappingnodes WHERE groupname LIKE 'map-%';" +
                 "INSERT INTO tsysassetmappingnodes (computername, groupname, warningRule, SQLrule) VALUES " +
                 "(1001, 'map-a', 'w', NULL), (1002, 'map-b', 'say \"hi\"', NULL), (1003, 'map-c', NULL, NULL), (1004, 'map-d', NULL, 's');");
        // With limitnodes, only the two warning-rule nodes count. start=1 and limit=1 skip the
        // first of them and return 1002, so start is a zero-based offset.
        var page = Json(Mapping + "getlocs&start=1&limit=1&root=0&query=map-&limitnodes=True");
        Assert.Equal(2, page.GetProperty("totalrows").GetInt32());
        var node = Assert.Single(page.GetProperty("objects").EnumerateArray());
        Assert.Equal("1002", node.GetProperty("rcrd").GetString());
        // The embedded double quotes come back as the plain string value once the JSON is parsed.
        Assert.Equal("say \"hi\"", node.GetProperty("warningrule").GetString());
        Assert.Equal(0, page.GetProperty("groups").GetArrayLength());

        site.Sql("INSERT INTO tsysviews (computername, tblmappingtable) VALUES (5, 'tblAssets')");
        // type=sqlrule with limitnodes narrows the list to 1004, the only node with an SQL rule.
        // The one tsysviews row now fills "groups".
        var rules = Json(Mapping + "getlocs&start=0&limit=10&root=0&query=map-&type=sqlrule&limitnodes=True");
        Assert.Equal("1004", Assert.Single(rules.GetProperty("objects").EnumerateArray()).GetProperty("computername").GetString());
        var view = Assert.Single(rules.GetProperty("groups").EnumerateArray());
        Assert.Equal("5 tblAssets", view.GetProperty("view").GetInt32() + " " + view.GetProperty("name").GetString());
        // Without limitnodes, three of the four map- nodes are counted.
        var without = Json(Mapping + "getlocs&start=0&limit=10&root=0&query=map-&type=sqlrule");
        Assert.Equal(3, without.GetProperty("totalrows").GetInt32());
    }

    [Fact]
    public void EditingAGroupNodeRenamesItAndSetsItsParentAndRefusesAParentThatIsNoNumber()
    {
        site.Sql("INSERT INTO tsysassetmappingnodes (computername, groupname) VALUES (1010, 'edit-me')");
        // recnr picks node 1010. rcrd becomes its new groupname and ddlGroupNodes its ParentID.
        // The reply's only row echoes newrowvalue.
        Assert.Equal("nv", Rows(Json(Mapping + "getassets&recnr=1010&groupname=edit-me&rcrd=edited&ddlGroupNodes=1001&newrowvalue=nv")));
        Assert.Equal("edited|1001", site.Sql("SELECT groupname, ParentID FROM tsysassetmappingnodes WHERE computername = 1010"));
        // A non-numeric ddlGroupNodes ("top") is answered with the error text asserted below, and
        // the row still echoes newrowvalue.
        var refused = Json(Mapping + "getassets&recnr=1010&groupname=edited&rcrd=again&ddlGroupNodes=top&newrowvalue=nv");
        Assert.Equal("You cannot use \" or ' or ` as input in fields nv", Error(refused) + " " + Rows(refused));
    }

    [Fact]
    public void TheGroupDropdownListsNodesWithoutRulesAndAddsUnderTheChosenParent()
    {
        // Only 1020 has no warningRule, so only it may appear in the dropdown.
        site.Sql("INSERT INTO tsysassetmappingnodes (computername, ParentID, groupname, warningRule) VALUES (1020, 77, 'drop-plain', NULL), (1021, 78, 'drop-rule', 'w')");
        string page = Get(Mapping + "getgroups");
        // The option's value is the node's ParentID (77), not its computername (1020).
        Assert.Contains("<option value=\"77\">drop-plain</option>", page);
        Assert.DoesNotContain("drop-rule", page);

        // The postback adds a node with parent 77 and rcrd r9. An empty Error + Rows means no
        // error and no added rows.
        var reply = Site.PostBack(site.Session(), Mapping + "getgroups", ("ddlGroupNodes", "77"), ("groupname", "drop-added"), ("rcrd", "r9"));
        var json = JsonDocument.Parse(Text(reply)).RootElement;
        Assert.Equal("", Error(json) + Rows(json));
        Assert.Equal("77|r9", site.Sql("SELECT ParentID, rcrd FROM tsysassetmappingnodes WHERE groupname = 'drop-added'"));
    }

    [Fact]
    public void MovingANodeSetsItsParentAndAMissingParentAnswersAnError()
    {
        site.Sql("INSERT INTO tsysassetmappingnodes (computername, ParentID, groupname) VALUES (1040, 1, 'move-me')");
        // data%5Bparentid%5D is the URL-encoded key data[parentid]. A successful move answers 200
        // with an empty body.
        var moved = site.Session().GetAsync(Mapping + "movenode&computername=1040&data%5Bparentid%5D=1041").Result;
        Assert.Equal("OK ", moved.StatusCode + " " + Text(moved));
        site.Session().GetAsync(Mapping + "movenode&computername=1040&data%5Bparentid%5D=").Wait();
        Assert.Equal("1041", site.Sql("SELECT ParentID FROM tsysassetmappingnodes WHERE computername = 1040"));
        // Without the data[parentid] key at all, the reply is a 500 carrying the
        // ArgumentNullException message.
        var missing = site.Session().GetAsync(Mapping + "movenode&computername=1040").Result;
        Assert.Equal(HttpStatusCode.InternalServerError, missing.StatusCode);
        Assert.StartsWith("Value cannot be null.", Text(missing));
    }

    [Fact]
    public void DeletingANodeRemovesIt()
    {
        site.Sql("INSERT INTO tsysassetmappingnodes (computername, groupname) VALUES (1045, 'delete-me')");
        Assert.Equal("", Error(Json(Mapping + "delete&computername=1045")));
        Assert.Equal("0", site.Sql("SELECT COUNT(*) FROM tsysassetmappingnodes WHERE computername = 1045"));
    }

    [Theory]
    [InlineData("5", "All static nodes are located below ID 900. Create a new node first.", "")]
    [InlineData("1050", "The ID 1050 is already in use. Choose another root parent ID, or edit the node instead.", "")]
    [InlineData("1999", "", "1999")]
    public void ReParentingAsksForAFreeIdFrom900AndMovesTheNode(string parentid, string error, string parent)
    {
        // INSERT OR REPLACE rewrites the whole row for each theory case, so ParentID starts as
        // NULL every time.
        site.Sql("INSERT OR REPLACE INTO tsysassetmappingnodes (computername, groupname) VALUES (1050, 'in-use')");
        // Parent 5 is below 900, and 1050 is the node's own id and so already in use; both are
        // refused. Only 1999 is accepted.
        Assert.Equal(error, Error(Json(Mapping + "edit&computername=1050&parentid=" + parentid)));
        // IFNULL turns a NULL parent into "", which is what the refused cases expect.
        Assert.Equal(parent, site.Sql("SELECT IFNULL(ParentID, '') FROM tsysassetmappingnodes WHERE computername = 1050"));
    }

    [Fact]
    public void AddingANodeUnderAParentStoresEachValueInItsColumn()
    {
        var reply = Json(Mapping + "add&parentid=1060&data%5Bgroupname%5D=add-child&data%5Bwarningrule%5D=w&data%5Bsqlrule%5D=s&newrowvalue=nv");
        Assert.Equal("nv", Error(reply) + Rows(reply));
        Assert.Equal("1060|w|nv|s", site.Sql("SELECT ParentID, warningRule, warningRuleVars, SQLrule FROM tsysassetmappingnodes WHERE groupname = 'add-child'"));
    }

    [Fact]
    public void ARootNodeTakesNoNewNodes()
    {
        var reply = Json(Mapping + "add&parentid=57&newrowvalue=add-root");
        Assert.Equal("You cannot use this rootnode for the mapping structure. Root nodes are reserved for the software.", Error(reply));
        Assert.Equal("0", site.Sql("SELECT COUNT(*) FROM tsysassetmappingnodes WHERE groupname = 'add-root'"));
    }

    [Fact]
    public void ANodeAddedOnPostBackTakesTheNextIdFrom900()
    {
        site.Sql("DELETE FROM tsysassetmappingnodes");
        var first = JsonDocument.Parse(Text(Post(Mapping + "add", ("groupname", "post-a"), ("warningRule", "w"), ("warningRuleVars", "v"), ("sqlrule", "s")))).RootElement;
        // Only the end of the row is pinned. The row holds the SQL rule, the new id 900, the name,
        // the warning rule and its vars in that order, and what comes before is not checked.
        Assert.EndsWith("|s|900|post-a|w|v", Error(first) + Rows(first));
        // site.Sql shows the NULL ParentID as an empty field, hence "900||post-a".
        Assert.Equal("900||post-a|w|v|s", site.Sql("SELECT computername, ParentID, groupname, warningRule, warningRuleVars, SQLrule FROM tsysassetmappingnodes"));
        var second = JsonDocument.Parse(Text(Post(Mapping + "add", ("groupname", "post-b")))).RootElement;
        Assert.Contains("|901|post-b|", Rows(second));
    }

    [Fact]
    public void TheRangeNamesAreListed()
    {
        site.Sql("INSERT INTO LOOKUP_IP_Scan_Ranges (ScanRangeListName) VALUES ('names-lan')");
        // Each range row carries the range name twice, as value and as text.
        Assert.Contains("names-lan|names-lan", Rows(Json("AssetMapping.aspx?action=rangesearch")));
    }

    [Fact]
    public void TheCountryOverviewListsTheCountriesOfScannedAssets()
    {
        // With no countries and no scan ranges, the total, the data rows and the range list are
        // all zero.
        site.Sql("DELETE FROM LOOKUP_IP_Countries; DELETE FROM LOOKUP_IP_Scan_Ranges");
        var empty = Json("AssetMapping.aspx");
        Assert.Equal("0 0 0", empty.GetProperty("iTotalRecords").GetInt32() + " " + empty.GetProperty("aaData").GetArrayLength() + " " + empty.GetProperty("scanranges").GetArrayLength());

        // Only the German asset has a Last_IPRange, and only Germany is listed (in bold), so the
        // French asset without a range is left out.
        site.Sql("INSERT INTO LOOKUP_IP_Countries VALUES ('DE', 'Germany'), ('FR', 'France');" +
                 "INSERT INTO LOOKUP_IP_Scan_Ranges (ScanRangeListName) VALUES ('country-lan');" +
                 "INSERT INTO tblAssets (AssetName, Last_IPRange, Last_IPCountry) VALUES ('country-de', 'country-lan', 'DE'), ('country-fr', NULL, 'FR');");
        var overview = Json("AssetMapping.aspx");
        Assert.Equal("<b>Germany</b>", Assert.Single(overview.GetProperty("aaData").EnumerateArray())[0].GetString());
        Assert.Equal("country-lan", Assert.Single(overview.GetProperty("scanranges").EnumerateArray())[0].GetString());
    }

    const string Groups = "AssetgroupsActions.aspx";

    [Fact]
    public void TheGroupsPageShowsTheRangesTheGroupsAndTheStagedAssets()
    {
        // The staged asset 9201 is listed because it has a row in
        // LOOKUP_AssetGroups_Assets_Add_History.
        site.Sql("INSERT INTO LOOKUP_IP_Scan_Ranges (ScanRangeListName) VALUES ('page-range');" +
                 "INSERT INTO AssetGroups (AssetGroupName, UserGroup) VALUES ('page-custom', 0), ('page-standard', 1);" +
                 "INSERT INTO tblAssets (AssetID, AssetName) VALUES (9201, 'page-staged');" +
                 "INSERT INTO LOOKUP_AssetGroups_Assets_Add_History VALUES (9201, 1);");
        string page = Get("AssetGroups.aspx");
        // Line breaks are removed so that "." in the pattern can span the page, and the pattern
        // fixes the order of the five sections.
        Assert.Matches("Scan ranges.*page-range.*Asset groups.*page-custom.*Standard asset groups.*page-standard.*Assets to add.*page-staged", Regex.Replace(page, @"[\r\n]", ""));
    }

    [Fact]
    public void AnIpRangeGroupIsStoredWithItsRangeAndOnlyOnce()
    {
        // The reply rows echo the two addresses and the name.
        var reply = JsonDocument.Parse(Text(Post(Groups, ("action", "save"), ("ipfrom", "10.1.2.3"), ("ipto", "10.1.2.40"), ("groupname", "range-group")))).RootElement;
        Assert.Equal("10.1.2.3|10.1.2.40|range-group", Error(reply) + Rows(reply));
        Assert.Equal("10001002003|10001002040|10.1.2.3|10.1.2.40", site.Sql("SELECT ipFrom, ipTo, ipFromDisplay, ipToDisplay FROM AssetGroups WHERE AssetGroupName = 'range-group'"));
        // The same from/to pair under another name is refused with "Duplicate IP-Range!" and no
        // rows.
        var again = JsonDocument.Parse(Text(Post(Groups, ("action", "save"), ("ipfrom", "10.1.2.3"), ("ipto", "10.1.2.40"), ("groupname", "range-again")))).RootElement;
        Assert.Equal("Duplicate IP-Range!", Error(again) + Rows(again));
    }

    [Fact]
    public void AnInvalidIpAddressIsNamed()
    {
        var reply = JsonDocument.Parse(Text(Post(Groups, ("action", "save"), ("ipfrom", "10.1.2.300"), ("ipto", "10.1.2.40"), ("groupname", "bad-range")))).RootElement;
        Assert.Equal("An invalid IP address was specified.10.1.2.300", Error(reply) + Rows(reply));
        Assert.Equal("0", site.Sql("SELECT COUNT(*) FROM AssetGroups WHERE AssetGroupName = 'bad-range'"));
    }

    [Fact]
    public void StandardGroupsAreSortedAfterTheLastOneFromTheFirst()
    {
        // Emptying AssetGroups makes the first standard group get Sort 1 and the next one Sort 2.
        site.Sql("DELETE FROM AssetGroups");
        var first = JsonDocument.Parse(Text(Post(Groups, ("action", "savestandard"), ("groupname", "std-1")))).RootElement;
        // The reply's last value is the new Sort. In the table, both groups end up with UserGroup
        // 1.
        Assert.Equal("std-1|0|1", Error(first) + Rows(first));
        var second = JsonDocument.Parse(Text(Post(Groups, ("action", "savestandard"), ("groupname", "std-2")))).RootElement;
        Assert.Equal("std-2|0|2", Rows(second));
        Assert.Equal("std-1|1|1 std-2|2|1", site.Sql("SELECT group_concat(AssetGroupName || '|' || Sort || '|' || UserGroup, ' ') FROM AssetGroups"));
    }

    [Fact]
    public void UpdatingAnIpRangeGroupStoresItsNewNameAndRange()
    {
        site.Sql("INSERT INTO AssetGroups (AssetGroupsID, AssetGroupName, UserGroup) VALUES (9301, 'update-me', 1)");
        var reply = Json(Groups + "?action=update&id=9301&name=updated&ipfrom=192.168.1.1&ipto=192.168.1.20");
        Assert.Equal("updated", Error(reply) + Rows(reply));
        Assert.Equal("updated|192168001001|192168001020|192.168.1.1|192.168.1.20", site.Sql("SELECT AssetGroupName, ipFrom, ipTo, ipFromDisplay, ipToDisplay FROM AssetGroups WHERE AssetGroupsID = 9301"));
    }

    [Fact]
    public void RenamingAndDeletingAGroupAndTheirErrors()
    {
        site.Sql("INSERT INTO AssetGroups (AssetGroupsID, AssetGroupName) VALUES (9311, 'rename-me')");
        Assert.Equal("renamed", Rows(Json(Groups + "?action=updatecustom&id=9311&name=renamed")));
        Assert.Equal("renamed", site.Sql("SELECT AssetGroupName FROM AssetGroups WHERE AssetGroupsID = 9311"));
        // A non-numeric id fails parsing, and the FormatException message comes back in Emsg.
        Assert.Equal("Input string was not in a correct format.", Error(Json(Groups + "?action=updatecustom&id=x&name=renamed")));

        var deleted = site.Session().GetAsync(Groups + "?action=delete&id=9311").Result;
        Assert.Equal("OK ", deleted.StatusCode + " " + Text(deleted));
        Assert.Equal("0", site.Sql("SELECT COUNT(*) FROM AssetGroups WHERE AssetGroupsID = 9311"));
        Assert.Equal(HttpStatusCode.InternalServerError, site.Session().GetAsync(Groups + "?action=delete").Result.StatusCode);
    }

    [Fact]
    public void DeletingARangeRemovesItsRow()
    {
        // Group 9321 gets two ranges. The dotted addresses below map to the first range in the
        // padded form 10000000001 to 10000000254, so only the second range must remain.
        site.Sql("INSERT INTO IPRanges VALUES (9321, 10000000001, 10000000254), (9321, 10000001001, 10000001254)");
        Assert.Equal(HttpStatusCode.OK, site.Session().GetAsync(Groups + "?action=deleterange&ipfrom=10.0.0.1&ipto=10.0.0.254").Result.StatusCode);
        Assert.Equal("10000001001", site.Sql("SELECT IPFrom FROM IPRanges WHERE AssetGroupID = 9321"));
    }

    [Fact]
    public void AssetsAreAddedToAndRemovedFromAGroup()
    {
        // dataarray holds asset ids separated by '|'. Removing 9102 leaves 9101 and 9103.
        Assert.Equal(HttpStatusCode.OK, site.Session().GetAsync(Groups + "?action=addassets&asgroup=9331&dataarray=9101|9102|9103").Result.StatusCode);
        Assert.Equal(HttpStatusCode.OK, site.Session().GetAsync(Groups + "?action=removeassets&asgroup=9331&dataarray=9102").Result.StatusCode);
        Assert.Equal("9101 9103", site.Sql("SELECT group_concat(AssetID, ' ') FROM AssetGroups_Assets WHERE AssetGroupID = 9331"));
        // Without dataarray the action fails with a 500.
        var missing = site.Session().GetAsync(Groups + "?action=addassets&asgroup=9331").Result;
        Assert.Equal(HttpStatusCode.InternalServerError, missing.StatusCode);
    }

    const string Picker = "Assetgroupjson.aspx";

    /// <summary>
    /// INSERT OR IGNORE lets several tests call this without failing on ids that are already
    /// present.
    /// </summary>
    void Assets() => site.Sql("INSERT OR IGNORE INTO tblAssets (AssetID, AssetName, AssetType, Domain, IPAddress, MacAddress, Username, Custom, Lastseen, Description, Last_IPRange) VALUES " +
        "(9101, 'pick-web', 9, 'dom.a', '10.0.0.5', 'm1', 'bob', 'c', '2026-01-02 10:00:00', 'd', 'lan')," +
        "(9102, 'pick-db', 9, 'dom.a', '10.0.0.6', 'm2', 'amy', 'c', '2026-01-03 10:00:00', 'd', 'lan')," +
        "(9103, 'pick-pc', 9, 'dom.b', '10.0.0.9', 'm3', 'joe', 'c', '2026-01-01 10:00:00', 'd', 'wlan')");

    [Fact]
    public void AssetsAreStagedAndUnstaged()
    {
        // The ids are comma separated, and the non-numeric "x" is skipped; only 9101 and 9103 are
        // staged for group 9341.
        Assert.Equal(HttpStatusCode.OK, Post(Picker, ("action", "deleteadd"), ("AssetGroupID", "9341"), ("AssetIDs", "9101,x,9103")).StatusCode);
        Assert.Equal("9101 9103", site.Sql("SELECT group_concat(AssetID, ' ') FROM LOOKUP_AssetGroups_Assets_Add_History WHERE AssetGroupID = 9341"));
        // Unstaging names only the asset ids and no group.
        Assert.Equal(HttpStatusCode.OK, site.Session().GetAsync(Picker + "?action=remove&AssetIDs=9101").Result.StatusCode);
        Assert.Equal("9103", site.Sql("SELECT group_concat(AssetID, ' ') FROM LOOKUP_AssetGroups_Assets_Add_History WHERE AssetGroupID = 9341"));
    }

    [Fact]
    public void ThePickerFiltersSortsAndPagesTheAssets()
    {
        Assets();
        // The name filter pick- matches all three assets, and Emsg carries that total, 3. Sorting
        // on column 3 descending fits the IP addresses .9, .6, .5, which puts 9101 alone on page 2
        // of two rows. The first eight values are the id, name, domain, IP, MAC, user, type and
        // custom.
        var page = Json(Picker + "?action=selectgrid&AssetGroupID=1&computername=pick-&rpp=2&page=2&Order%5BColumnNum%5D=3&Order%5BType%5D=desc");
        Assert.Equal("3 9101|pick-web|dom.a|10.0.0.5|m1|bob|9|c", page.GetProperty("Emsg").GetString() + " " + string.Join("|", Rows(page).Split('|').Take(8)));
        // The domain filter leaves only 9103, the only asset in dom.b.
        var domain = Json(Picker + "?action=selectgrid&AssetGroupID=1&computername=pick-&domain=dom.b&rpp=10&page=1");
        Assert.StartsWith("9103|", Rows(domain));
    }

    [Fact]
    public void TheMembersGridListsOnlyTheGroupsAssets()
    {
        Assets();
        // 9102 belongs to group 9352, so group 9351 must list only 9103 and 9101.
        site.Sql("INSERT INTO AssetGroups_Assets VALUES (9103, 9351), (9101, 9351), (9102, 9352)");
        var members = Json(Picker + "?action=load&AssetGroupID=9351&rpp=10&page=1");
        Assert.Equal("2 9103 9101", members.GetProperty("Emsg").GetString() + " " + string.Join(" ", Rows(members).Split(" / ").Select(r => r.Split('|')[0])));
        // A non-numeric rpp fails parsing, and the FormatException message comes back in Emsg.
        Assert.Equal("Input string was not in a correct format.", Error(Json(Picker + "?action=load&AssetGroupID=9351&rpp=x&page=1")));
    }

    [Fact]
    public void ARequestWithoutAnActionIsAnError()
    {
        // A GET without an action and a POST whose only field is action=load both get the error
        // page.
        foreach (var response in new[] { site.Session().GetAsync(Picker).Result, Post(Picker, ("action", "load")) })
        {
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Contains("The error that caused this bug: \"No action specified.", Text(response));
        }
    }

    [Fact]
    public void TheGroupsOfAUserCarryTheTranslationsOfBuiltInGroups()
    {
        // User 77 holds groups 1, 9401 and 9402, and 9404 belongs to user 78. The translation key
        // 'HELPDESK' differs in case from the group's 'helpdesk'.
        site.Sql("INSERT INTO tblusergroups VALUES (1, 'perm-first', 2, 'built-in', 'admin'), (9401, 'perm-help', 2, 'built-in', 'helpdesk'), (9402, 'perm-view', 2, 'custom', 'admin'), (9403, 'perm-audit', 2, 'built-in', 'audit'), (9404, 'perm-other', 1, 'built-in', 'admin');" +
                 "INSERT INTO tblusergrouppermissions VALUES (77, 1), (77, 9401), (77, 9402), (78, 9404);" +
                 "INSERT INTO tblpermissiongrouptranslations VALUES ('HELPDESK', 'Help desk'), ('admin', 'Administrators');");
        // Line breaks and tabs are removed so that the table markup can be compared as one exact
        // string.
        string page = Regex.Replace(Get("GetGroup.aspx?ID=77"), @"[\r\n\t]", "");
        // Group 1 is not in this table although user 77 holds it. Built-in helpdesk is matched to
        // 'HELPDESK' despite the case, while custom group 9402 gets no translation even though
        // 'admin' has one.
        Assert.Contains("Groups of the user</h3><div><table cellspacing=\"0\" rules=\"all\" border=\"1\" id=\"groups\" style=\"border-collapse:collapse;\">" +
            "<tr><th scope=\"col\">groupnameid</th><th scope=\"col\">groupname</th><th scope=\"col\">grouptype</th><th scope=\"col\">permissiongroupid</th><th scope=\"col\">translation</th></tr>" +
            "<tr><td>9401</td><td>perm-help</td><td>built-in</td><td>helpdesk</td><td>Help desk</td></tr>" +
            "<tr><td>9402</td><td>perm-view</td><td>custom</td><td>admin</td><td>&nbsp;</td></tr></table>", page);
        // Built-in group 9403 has no translation row, so its cell shows &nbsp;.
        Assert.Matches("Groups the user is not in.*<td>9403</td><td>perm-audit</td><td>built-in</td><td>audit</td><td>&nbsp;</td></tr></table>", page);
        Assert.Matches("Granted groups.*<td>1</td><td>perm-first</td><td>built-in</td><td>admin</td><td>Administrators</td>.*<td>9404</td>", page);
    }

    [Fact]
    public void TheIconsAreListedWithoutThumbsDb()
    {
        // Thumbs.db is added to the icon folder and must not appear in the list.
        File.WriteAllText(Path.Combine(site.Web, "images", "icons", "small", "Thumbs.db"), "");
        var icons = Json("GetIcons.aspx").GetProperty("icons").EnumerateArray().Select(i => i.GetProperty("value").GetString() + "=" + i.GetProperty("text").GetString());
        // The list is sorted before comparing, so the order of the reply does not matter.
        Assert.Equal(new[] { "computer.png=computer.png", "server.png=server.png" }, icons.OrderBy(i => i));
    }
}
