/*
 * Drives the credential pages over HTTP and checks both the returned HTML or JSON and the database
 * rows read back through site.Sql, which joins the columns of a row with '|'. Each test seeds rows
 * with raw SQL, calls a page with an action in the query string, then compares the answer and the
 * stored values. Small helpers wrap GET, postback and plain form posts, extract the message from
 * the 500 error page, and check the shape of stored encrypted passwords. Tests that change global
 * setup rows put them back in finally blocks, because later tests read the same rows.
 */
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Every class in the "site" collection shares the injected Site fixture, and xUnit runs a
/// collection's tests one after another, so the seeded rows and setup changes of one test never run
/// alongside another's.
/// </summary>
[Collection("site")]
public class CredentialTests
{
    /// <summary>
    /// Fixture injected by xUnit; it supplies HTTP sessions, postback helpers and direct SQL access
    /// to the test database.
    /// </summary>
    readonly Site site;
    public CredentialTests(Site site) { this.site = site; }

    /// <summary>
    /// GetStringAsync throws for a non-success status, so tests that expect the 500 error page call
    /// GetAsync instead of this helper.
    /// </summary>
    string Get(string url) => site.Session().GetStringAsync(url).Result;

    /// <summary>
    /// Reading the content does not check the status, so a JSON answer with Error true still comes
    /// back as text for the caller to inspect.
    /// </summary>
    string PostBack(string url, params (string, string)[] fields) => Site.PostBack(site.Session(), url, fields).Content.ReadAsStringAsync().Result;

    /// <summary>A plain AJAX post (no view state): the page takes its non-postback branch.</summary>
    HttpResponseMessage Post(string url, params (string, string)[] fields) =>
        site.Session().PostAsync(url, new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2)))).Result;

    /// <summary>
    /// Asserts a 500 answer and returns the message quoted on the error page, or an empty string
    /// when the marker text is missing, which then fails the caller's comparison.
    /// </summary>
    static string Error(HttpResponseMessage response)
    {
        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        // The capture runs from just after the opening quote up to the next double quote, so a
        // message containing a quote would be cut short.
        return Regex.Match(response.Content.ReadAsStringAsync().Result, "The error that caused this bug: \"([^\"]*)").Groups[1].Value;
    }

    /// <summary>The stored form of an encrypted password: the decider and the eight salt characters of the key, then the XTEA blocks.</summary>
    static void AssertEncrypted(string stored, string password)
    {
        byte[] bytes = Convert.FromBase64String(stored);
        // The prefix depends only on whether the plaintext length is even: "pw12" (4) takes the
        // ten-character branch, "secret1" (7) the seven-character one.
        string decider = password.Length % 2 == 0 ? "I*40da3!wf" : "8er2gf3";
        // Prefix, then 8 salt bytes, then the plaintext padded up to whole 8-byte blocks. For
        // "secret1": 7 + 8 + (7 + 7) / 8 * 8 = 7 + 8 + 8 = 23 bytes; for "pw12": 10 + 8 + 8 = 26.
        // One byte per character is assumed, which holds for the ASCII test passwords.
        Assert.Equal(decider.Length + 8 + (password.Length + 7) / 8 * 8, bytes.Length);
        // The decoded slice is exactly as long as the prefix, so StartsWith works here as an
        // equality check.
        Assert.StartsWith(decider, Encoding.ASCII.GetString(bytes, 0, decider.Length));
        // Each of the eight salt bytes must lie in the inclusive range 63 to 125, a range of
        // printable ASCII characters.
        Assert.All(bytes.Skip(decider.Length).Take(8), b => Assert.InRange((int)b, 63, 125));
        // Makes sure the plaintext does not appear verbatim anywhere in the decoded bytes.
        Assert.DoesNotContain(password, Encoding.ASCII.GetString(bytes));
    }

    /// <summary>
    /// Seeds a credential whose password is the literal text 'old', so later checks can tell a kept
    /// password ('old') from a newly encrypted one. The ID is looked up by Login, so every test
    /// passes a login that no other test uses.
    /// </summary>
    int AddCredential(string login, string name, int type)
    {
        site.Sql($"INSERT INTO tblCredentials (Login, Name, Password, CredentialType) VALUES ('{login}', '{name}', 'old', {type})");
        return int.Parse(site.Sql($"SELECT ID FROM tblCredentials WHERE Login = '{login}'"));
    }

    /// <summary>
    /// Seeds credentials for each section of the overview and checks that every one is rendered
    /// under the right heading.
    /// </summary>
    [Fact]
    public void TheOverviewGroupsTheCredentialsByTypeDomainAndIp()
    {
        // Two DOMAIN rows, one with a NULL domain, test both domain headings. The two IP ranges
        // are inserted in reverse order, so the last assertion shows that the page sorts them.
        site.Sql("INSERT INTO tSysCredentials (type, username, domain, ip) VALUES ('GLOBAL', 'ov-global', NULL, NULL), ('DOMAIN', 'ov-d1', 'ovcorp', NULL), ('DOMAIN', 'ov-d2', NULL, NULL)," +
                 "('UNIQUEIP', 'ov-u1', NULL, '10.9.9.5'), ('WINDOWS', 'ov-w1', NULL, '10.9.9.6');" +
                 "INSERT INTO tsysIPRangeCredentials (IPStart, IPEnd, Username) VALUES ('10.9.2.1', '10.9.2.9', 'ov-r2'), ('10.9.1.1', '10.9.1.9', 'ov-r1');");
        // Stripping all whitespace lets the patterns ignore markup layout; that is why the
        // expected text reads 'Globalcredentials' and 'thscope'.
        string page = Regex.Replace(Get("Credentials.aspx"), @"\s+", "");
        Assert.Matches("<h3>Globalcredentials</h3><div><table[^>]*><tr><thscope=\"col\">username</th>.*?<td>ov-global</td>.*?</table></div><h3>Domain", page);
        // ((?!</table>).)* stops the match at the end of the first table, so ov-d2 must sit in the
        // table under the empty domain heading and not merely somewhere later on the page.
        Assert.Matches("<h4class=\"domain\"></h4>((?!</table>).)*<td>ov-d2</td>", page);
        Assert.Matches("<h4class=\"domain\">ovcorp</h4>((?!</table>).)*<td>ov-d1</td>", page);
        Assert.Matches("<h4class=\"ip\">10.9.9.5</h4>((?!</table>).)*<td>ov-u1</td>", page);
        // The same guard with <h3> keeps ov-w1 inside the Windows section.
        Assert.Matches("<h3>Windowscredentials</h3>((?!<h3>).)*<td>ov-w1</td>", page);
        // The 10.9.1.x range is listed before the 10.9.2.x one even though it was inserted second;
        // each row shows the range end next to its username.
        Assert.Matches("<td>10.9.1.9</td><td>ov-r1</td>.*<td>10.9.2.9</td><td>ov-r2</td>", page);
    }

    [Fact]
    public void TheEditFormShowsTheUserAndItsWmiVariantAGroupName()
    {
        // %5C is the URL-encoded backslash, so the username input must echo corp\scan.
        string page = Get("Credentialsactions.aspx?action=editcred&creduser=corp%5Cscan&searchvalue=windows");
        Assert.Contains("id=\"username\" type=\"text\" value=\"corp\\scan\"", page);
        Assert.Contains("<div id=\"cred1holder\">", page);
        // searchvalue=WMI switches the form layout: the cred1holder block goes away, an inline 'No
        // IP address' field appears, and the panel header reads Group name.
        page = Get("Credentialsactions.aspx?action=editcred&creduser=x&searchvalue=WMI");
        Assert.DoesNotContain("cred1holder", page);
        Assert.Contains("value=\"No IP address\" style=\"display:inline;\"", page);
        Assert.Contains("<h3 id=\"panel1header\">Group name</h3>", page);
    }

    [Fact]
    public void AnUnknownActionIsRefused()
    {
        // The same refusal appears in two forms: a GET answers the 500 error page, while a form
        // post without view state answers JSON with Error true and empty AddedRows and Columns.
        Assert.Equal("You have to specify an action.", Error(site.Session().GetAsync("Credentialsactions.aspx?action=nothing").Result));
        Assert.Equal("{\"Error\":true,\"Emsg\":\"You have to specify an action.\",\"AddedRows\":[],\"Columns\":[]}",
            Post("Credentialsactions.aspx?action=nothing", ("__EVENTTARGET", "")).Content.ReadAsStringAsync().Result);
    }

    /// <summary>
    /// Saves one scan credential kind per request and then reads the single tsysScanCredentials row
    /// to see which columns each save touched.
    /// </summary>
    [Fact]
    public void SavingAScanCredentialWritesItsKindAndKeepsAnUnchangedPassword()
    {
        // Pre-filled SSH and default values, plus a cleared LastChange, make it visible which
        // fields a save leaves alone and show that LastChange gets set.
        site.Sql("UPDATE tsysScanCredentials SET SshPassword = 'kept', DefaultUser = 'def', DefaultPassword = 'defpw', LastChange = NULL");
        // A successful save answers the saved username as the only added row.
        Assert.Equal("{\"Error\":false,\"Emsg\":\"\",\"AddedRows\":[[\"scanuser\"]],\"Columns\":[]}",
            PostBack("Credentialsactions.aspx?action=editcred&searchvalue=Windows", ("username", "scanuser"), ("credpassword", "secret1")));
        // Ten asterisks is the unchanged-password placeholder: SshUser becomes root while
        // SshPassword keeps 'kept'.
        PostBack("Credentialsactions.aspx?action=editcred&searchvalue=ssh", ("username", "root"), ("credpassword", "**********"));
        PostBack("Credentialsactions.aspx?action=editcred&searchvalue=snmp", ("username", "public"), ("credpassword", "community"));
        // The default kind changes neither field: row[6..] still reads def and defpw after posting
        // 'other'.
        PostBack("Credentialsactions.aspx?action=editcred&searchvalue=default", ("username", "other"), ("credpassword", "**********"));
        // The last column is a boolean expression, so it reads '1' once LastChange is no longer
        // NULL.
        string[] row = site.Sql("SELECT WindowsUser, WindowsPassword, SshUser, SshPassword, SnmpUser, SnmpPassword, DefaultUser, DefaultPassword, LastChange IS NOT NULL FROM tsysScanCredentials").Split('|');
        Assert.Equal("scanuser", row[0]);
        AssertEncrypted(row[1], "secret1");
        // row[2..5] covers SshUser, SshPassword and SnmpUser.
        Assert.Equal(new[] { "root", "kept", "public" }, row[2..5]);
        AssertEncrypted(row[5], "community");
        Assert.Equal(new[] { "def", "defpw", "1" }, row[6..]);
        // telnet is not an accepted kind, so the save answers Error true.
        Assert.Contains("\"Error\":true", PostBack("Credentialsactions.aspx?action=editcred&searchvalue=telnet", ("username", "x"), ("credpassword", "y")));
    }

    /// <summary>
    /// Adds a credential through updateadddetails and checks the answer, the stored row and the
    /// refusal of a duplicate.
    /// </summary>
    [Fact]
    public void AddingACredentialAnswersItsIdAndRefusesADuplicate()
    {
        // typecred 1 comes back as the label WMI, and the answer row is [ID, type label, ipadd,
        // username].
        string answer = PostBack("Credentialsactions.aspx?action=updateadddetails", ("username", "add-user"), ("ipadd", "10.8.0.1"), ("password", "pw12"), ("typecred", "1"));
        string id = site.Sql("SELECT ID FROM tblCredentials WHERE Login = 'add-user'");
        Assert.Equal("{\"Error\":false,\"Emsg\":\"\",\"AddedRows\":[[\"" + id + "\",\"WMI\",\"10.8.0.1\",\"add-user\"]],\"Columns\":[]}", answer);
        string[] row = site.Sql("SELECT Name, Password, CredentialStatus, CredentialType FROM tblCredentials WHERE ID = " + id).Split('|');
        AssertEncrypted(row[1], "pw12");
        // The ipadd field is stored as Name, and CredentialStatus is 0 when a password was stored.
        Assert.Equal(new[] { "10.8.0.1", "0", "1" }, new[] { row[0], row[2], row[3] });
        // The same user and name are refused even with a different password.
        Assert.Contains("\"Emsg\":\"This user and password already exist.\"",
            PostBack("Credentialsactions.aspx?action=updateadddetails", ("username", "add-user"), ("ipadd", "10.8.0.1"), ("password", "other"), ("typecred", "1")));
        // An empty password is stored as empty text with CredentialStatus 1; "|1" is the empty
        // Password column followed by the status.
        PostBack("Credentialsactions.aspx?action=updateadddetails", ("username", "add-empty"), ("ipadd", "g"), ("password", ""), ("typecred", "2"));
        Assert.Equal("|1", site.Sql("SELECT Password, CredentialStatus FROM tblCredentials WHERE Login = 'add-empty'"));
        // A non-numeric typecred with no ipadd or password answers Error true.
        Assert.Contains("\"Error\":true", PostBack("Credentialsactions.aspx?action=updateadddetails", ("username", "add-bad"), ("typecred", "ssh")));
    }

    /// <summary>
    /// Covers the three password cases of updatesetting on one row: the placeholder, empty input
    /// and a new value.
    /// </summary>
    [Fact]
    public void UpdatingACredentialKeepsOrReplacesOrEmptiesItsPassword()
    {
        int id = AddCredential("upd-user", "10.7.0.1", 0);
        // Unlike the add action, the answer row holds only the new name and login.
        Assert.Equal("{\"Error\":false,\"Emsg\":\"\",\"AddedRows\":[[\"10.7.0.2\",\"upd-user2\"]],\"Columns\":[]}",
            PostBack("Credentialsactions.aspx?action=updatesetting&searchvalue=" + id, ("username", "upd-user2"), ("ipadd", "10.7.0.2"), ("password", "**********")));
        // The asterisk placeholder leaves the seeded 'old' password and status 0 untouched while
        // Login and Name change.
        Assert.Equal("upd-user2|10.7.0.2|old|0", site.Sql("SELECT Login, Name, Password, CredentialStatus FROM tblCredentials WHERE ID = " + id));
        PostBack("Credentialsactions.aspx?action=updatesetting&searchvalue=" + id, ("username", "upd-user2"), ("ipadd", "10.7.0.2"), ("password", ""));
        // An empty password clears the column and sets the status to 1.
        Assert.Equal("|1", site.Sql("SELECT Password, CredentialStatus FROM tblCredentials WHERE ID = " + id));
        PostBack("Credentialsactions.aspx?action=updatesetting&searchvalue=" + id, ("username", "upd-user2"), ("ipadd", "10.7.0.2"), ("password", "newpw"));
        string[] row = site.Sql("SELECT Password, CredentialStatus FROM tblCredentials WHERE ID = " + id).Split('|');
        // A new password is stored encrypted and the status goes back to 0.
        AssertEncrypted(row[0], "newpw");
        Assert.Equal("0", row[1]);
    }

    /// <summary>
    /// Adds, changes and removes addresses of link 900, then removes the link and checks that its
    /// addresses go with it.
    /// </summary>
    [Fact]
    public void TheAddressesOfALinkAreAddedUpdatedAndRemovedWithTheLink()
    {
        // Both links point to credential 1; link 901 and its address are the control rows that
        // must survive the removal of link 900.
        site.Sql("INSERT INTO tblCredentialLinks (LinkID, Kind, Target, CredID) VALUES (900, 0, 'addr.local', 1), (901, 0, 'addr2.local', 1)");
        // addaddress takes the link ID as addid and answers the stored IP.
        Assert.Equal("{\"Error\":false,\"Emsg\":\"\",\"AddedRows\":[[\"10.6.0.1\"]],\"Columns\":[]}", Get("Credentialsactions.aspx?action=addaddress&addid=900&ip=10.6.0.1"));
        Get("Credentialsactions.aspx?action=addaddress&addid=900&ip=10.6.0.2");
        Get("Credentialsactions.aspx?action=addaddress&addid=901&ip=10.6.0.9");
        string first = site.Sql("SELECT AddressID FROM tblCredentialAddresses WHERE IPAddress = '10.6.0.1'");
        // updateaddaddress takes the address row's own ID as addid and answers the replacement IP.
        Assert.Equal("{\"Error\":false,\"Emsg\":\"\",\"AddedRows\":[[\"10.6.0.3\"]],\"Columns\":[]}", Get("Credentialsactions.aspx?action=updateaddaddress&addid=" + first + "&ip=10.6.0.3"));
        // removeaddaddress expects the address ID in a parameter named credid and answers an empty
        // body.
        Assert.Equal("", Get("Credentialsactions.aspx?action=removeaddaddress&credid=" + site.Sql("SELECT AddressID FROM tblCredentialAddresses WHERE IPAddress = '10.6.0.2'")));
        Assert.Equal("10.6.0.3", site.Sql("SELECT group_concat(IPAddress) FROM tblCredentialAddresses WHERE LinkID = 900"));
        // removeadddetail takes the link ID in searchvalue; the next line checks 0 links and 0
        // addresses left for 900, and 1 address left for 901.
        Assert.Equal("{\"Error\":false,\"Emsg\":\"\",\"AddedRows\":[],\"Columns\":[]}", Get("Credentialsactions.aspx?action=removeadddetail&searchvalue=900"));
        Assert.Equal("0|0|1", site.Sql("SELECT (SELECT COUNT(*) FROM tblCredentialLinks WHERE LinkID = 900), (SELECT COUNT(*) FROM tblCredentialAddresses WHERE LinkID = 900), (SELECT COUNT(*) FROM tblCredentialAddresses WHERE LinkID = 901)"));
        // A non-numeric link ID answers Error true.
        Assert.Contains("\"Error\":true", Get("Credentialsactions.aspx?action=removeadddetail&searchvalue=first"));
    }

    /// <summary>
    /// Links IP range collections to targets, reorders them for each credential type, and renames
    /// one.
    /// </summary>
    [Fact]
    public void RangeCollectionsAreLinkedRenamedAndOrderedPerCredentialType()
    {
        site.Sql("INSERT INTO tsysIPRangeCollections (RangeColID, RangeColName) VALUES (801, 'A'), (802, 'B'), (803, 'C')");
        // Each add links a collection to target rng.local for type 0 and answers an empty body.
        foreach (string col in new[] { "801", "802", "803" })
            Assert.Equal("", Get("Credentialsactions.aspx?action=addiprange&rangeipcoll=" + col + "&addexclude=rng.local&typecred=0"));
        // The same collections may also be linked to another target under another type.
        Get("Credentialsactions.aspx?action=addiprange&rangeipcoll=801&addexclude=rng-ssh&typecred=3");
        Get("Credentialsactions.aspx?action=addiprange&rangeipcoll=802&addexclude=rng-ssh&typecred=3");
        // Linking 801 to rng.local a second time fails with the 500 page.
        Assert.Equal("Could not update the IP range group.", Error(site.Session().GetAsync("Credentialsactions.aspx?action=addiprange&rangeipcoll=801&addexclude=rng.local&typecred=0").Result));

        // The target is read from the query key named after the typecred value (here "0"). The
        // posted values set the new order, so 803, 801 and 802 receive sort orders 1, 2 and 3, and
        // the answer echoes "123".
        Assert.Equal("123", Post("Credentialsactions.aspx?action=orderiprange&typecred=0&0=rng.local", ("a", "803"), ("b", "801"), ("c", "802")).Content.ReadAsStringAsync().Result);
        // Only two collections are linked to rng-ssh: 802 gets 1 and 801 gets 2, and the answer is
        // "12".
        Assert.Equal("12", Post("Credentialsactions.aspx?action=orderiprange&typecred=3&3=rng-ssh", ("a", "802"), ("b", "801")).Content.ReadAsStringAsync().Result);
        Assert.Equal("801:2 802:3 803:1", site.Sql("SELECT group_concat(RangeColID || ':' || SortOrder, ' ') FROM (SELECT * FROM tsysIPRangeColLinks WHERE Target = 'rng.local' ORDER BY RangeColID)"));
        Assert.Equal("801:2 802:1", site.Sql("SELECT group_concat(RangeColID || ':' || SortOrder, ' ') FROM (SELECT * FROM tsysIPRangeColLinks WHERE Target = 'rng-ssh' ORDER BY RangeColID)"));
        // A non-numeric collection ID in the order list answers 500.
        Assert.Equal(HttpStatusCode.InternalServerError, Post("Credentialsactions.aspx?action=orderiprange&typecred=0&0=rng.local", ("a", "first")).StatusCode);

        Get("Credentialsactions.aspx?action=editiprange&rangeipcoll=802&rangename=Servers");
        Assert.Equal("Servers", site.Sql("SELECT RangeColName FROM tsysIPRangeCollections WHERE RangeColID = 802"));
    }

    /// <summary>
    /// Removing a credential deletes both its row and every link row whose CredID points to it.
    /// </summary>
    [Fact]
    public void DeletingACredentialDropsItsLinks()
    {
        int id = AddCredential("del-user", "d", 1);
        site.Sql($"INSERT INTO tblCredentialLinks (Kind, Target, CredID) VALUES (1, 'del-target', {id})");
        Assert.Equal("", Get("Credentialsactions.aspx?action=removecred&credid=" + id));
        Assert.Equal("0|0", site.Sql($"SELECT (SELECT COUNT(*) FROM tblCredentials WHERE ID = {id}), (SELECT COUNT(*) FROM tblCredentialLinks WHERE CredID = {id})"));
    }

    /// <summary>
    /// Checks that the picker filters by credential type and leaves out credentials already linked
    /// to the searched target.
    /// </summary>
    [Fact]
    public void ThePickerListsTheCredentialsOfATypeNotYetLinkedToTheTarget()
    {
        // Types 0, 1 and 2; only the type 0 credential is linked, to pick.local.
        int ad = AddCredential("pick-ad", "p", 0), wmi = AddCredential("pick-wmi", "p", 1), snmp = AddCredential("pick-snmp", "p", 2);
        site.Sql($"INSERT INTO tblCredentialLinks (Kind, Target, CredID) VALUES (0, 'pick.local', {ad})");
        Assert.Contains("<td>pick-snmp</td>", Get("CredentialsSelect.aspx?typecred=2"));
        // typecred accepts the label AD as well as a number. The AD credential is hidden for
        // pick.local, which already holds it, and shown for another target.
        Assert.DoesNotContain("<td>pick-ad</td>", Get("CredentialsSelect.aspx?typecred=AD&searchvalue=pick.local"));
        Assert.Contains("<td>pick-ad</td>", Get("CredentialsSelect.aspx?typecred=AD&searchvalue=other.local"));
        // typecred=1 lists the type 1 credential but not the type 2 one.
        string list = Get("CredentialsSelect.aspx?typecred=1&searchvalue=pick.local");
        Assert.Contains("<td>pick-wmi</td>", list);
        Assert.DoesNotContain("<td>pick-snmp</td>", list);
        Assert.Contains("<td>pick-ad</td>", Get("CredentialsSelect.aspx?typecred=AD&sync=0"));
        // With sync=0, typecred=1 lists the type 2 credential as well, while the type 0 one stays
        // out.
        list = Get("CredentialsSelect.aspx?typecred=1&sync=0");
        Assert.Contains("<td>pick-snmp</td>", list);
        Assert.DoesNotContain("<td>pick-ad</td>", list);
    }

    /// <summary>
    /// Creates a credential from the picker form and links it to the searched target in one post.
    /// </summary>
    [Fact]
    public void ThePickerCreatesACredentialAndLinksIt()
    {
        // The ipadd field becomes the credential's Name, and searchvalue becomes the link target.
        string answer = PostBack("CredentialsSelect.aspx?typecred=3&searchvalue=10.5.0.9", ("username", "root"), ("ipadd", "pick-host"), ("password", "toor"), ("typecred", "3"));
        string id = site.Sql("SELECT ID FROM tblCredentials WHERE Name = 'pick-host'");
        // This page answers Emsg "Done", and the row ends with the link target after the username.
        Assert.Equal("{\"Error\":false,\"Emsg\":\"Done\",\"AddedRows\":[[\"" + id + "\",\"SSH\",\"pick-host\",\"root\",\"10.5.0.9\"]],\"Columns\":[]}", answer);
        // The link Kind equals typecred 3, and its SortOrder is 500.
        Assert.Equal("3|500", site.Sql("SELECT Kind, SortOrder FROM tblCredentialLinks WHERE Target = '10.5.0.9' AND CredID = " + id));
        // Posting the same values again is refused because the target already holds this
        // credential.
        Assert.Contains("\"Emsg\":\"This credential is already linked to this specific IP address. Every specific IP address can hold a credential only once.\"",
            PostBack("CredentialsSelect.aspx?typecred=3&searchvalue=10.5.0.9", ("username", "root"), ("ipadd", "pick-host"), ("password", "toor"), ("typecred", "3")));
    }

    /// <summary>
    /// Links credentials chosen by ID to a target and checks the order and status of the new link
    /// rows.
    /// </summary>
    [Fact]
    public void ThePickerLinksTheSelectedCredentials()
    {
        int a = AddCredential("sel-a", "s", 0), b = AddCredential("sel-b", "s", 2);
        // objecttoedit is a JSON array of IDs. Each ID is linked and answered as [ID, type label,
        // login, target], and the label follows the credential's own type, so b shows as SNMP.
        Assert.Equal($"{{\"Error\":false,\"Emsg\":\"\",\"AddedRows\":[[\"{a}\",\"AD\",\"sel-a\",\"sel.local\"],[\"{b}\",\"SNMP\",\"sel-b\",\"sel.local\"]],\"Columns\":[]}}",
            PostBack("CredentialsSelect.aspx?typecred=AD&searchvalue=sel.local", ("objecttoedit", $"[\"{a}\",\"{b}\"]"), ("cb", "on")));
        // Kind follows typecred=AD for both links, even the type 2 credential's. SortOrder counts
        // up from 500 in the order the IDs are linked, and Status is 0.
        Assert.Equal("0|500|0 0|501|0", site.Sql("SELECT group_concat(Kind || '|' || SortOrder || '|' || Status, ' ') FROM (SELECT * FROM tblCredentialLinks WHERE Target = 'sel.local' ORDER BY CredID)"));
        // With sync=0 the target comes from adname instead of searchvalue, and the link is stored
        // with Status 1.
        PostBack("CredentialsSelect.aspx?typecred=AD&sync=0", ("objecttoedit", $"[\"{a}\"]"), ("adname", "sel2.local"));
        Assert.Equal("1", site.Sql("SELECT Status FROM tblCredentialLinks WHERE Target = 'sel2.local'"));
        // Linking a to sel.local again is refused with the Windows IP address message.
        Assert.Contains("\"Emsg\":\"This credential is already linked to this Windows IP address.",
            PostBack("CredentialsSelect.aspx?typecred=AD&searchvalue=sel.local", ("objecttoedit", $"[\"{a}\"]")));
    }

    [Fact]
    public void TheDetailsOfACredentialAreListed()
    {
        int id = AddCredential("det-user", "det-name", 2);
        // After whitespace is stripped, the row cells read ID, Name, Login, CredentialType and
        // then 0.
        Assert.Matches($"<td>{id}</td><td>det-name</td><td>det-user</td><td>2</td><td>0</td>", Regex.Replace(Get("Creddetails.aspx?credid=" + id), @"\s+", ""));
    }

    [Fact]
    public void TheEditPageLoadsACredentialWithTheIconAndLabelOfItsType()
    {
        // Type 4 is shown with the wmi.png icon and the 'Windows (WMI)' label.
        int id = AddCredential("edit-load", "edit-name", 4);
        string page = Get("EditCredentials.aspx?id=" + id);
        Assert.Contains("<img src=\"/images/credentials/wmi.png\" id=\"credImage\" alt=\"\" /> <span id=\"lblType\">Windows (WMI)</span>", page);
        Assert.Contains("id=\"txtName\" type=\"text\" value=\"edit-name\"", page);
        Assert.Contains("id=\"txtLogin\" type=\"text\" value=\"edit-load\"", page);
        // The stored password 'old' is not echoed; the second password box shows eight asterisks
        // instead.
        Assert.Contains("id=\"txtPassword2\" type=\"text\" value=\"********\" spellcheck=\"false\"", page);
        // An ID with no row answers 500.
        Assert.Equal(HttpStatusCode.InternalServerError, site.Session().GetAsync("EditCredentials.aspx?id=99999").Result.StatusCode);
    }

    /// <summary>
    /// Saves the edit form four times to cover the kept, mismatched, new and empty password cases.
    /// </summary>
    [Fact]
    public void TheEditPageSavesNameLoginAndAMatchingNewPassword()
    {
        int id = AddCredential("edit-save", "n", 3);
        string url = "EditCredentials.aspx?id=" + id;
        // Eight asterisks in both boxes keep the stored password, and the answer echoes the saved
        // fields as JSON keyed by control ID.
        string answer = PostBack(url, ("txtCredID", id.ToString()), ("txtName", "n2"), ("txtLogin", "edit-save2"), ("txtPassword1", "********"), ("txtPassword2", "********"));
        Assert.Contains("\"txtName\":\"n2\",\"txtLogin\":\"edit-save2\"", answer);
        Assert.Equal("n2|edit-save2|old|0", site.Sql($"SELECT Name, Login, Password, CredentialStatus FROM tblCredentials WHERE ID = {id}"));
        PostBack(url, ("txtCredID", id.ToString()), ("txtName", "n3"), ("txtLogin", "edit-save3"), ("txtPassword1", "abc"), ("txtPassword2", "abd"));
        // Mismatched passwords reject the whole save, so Name stays n2 even though n3 was posted.
        Assert.Equal("n2|old", site.Sql($"SELECT Name, Password FROM tblCredentials WHERE ID = {id}"));
        PostBack(url, ("txtCredID", id.ToString()), ("txtName", "n3"), ("txtLogin", "edit-save3"), ("txtPassword1", "abcd"), ("txtPassword2", "abcd"));
        string[] row = site.Sql($"SELECT Name, Password, CredentialStatus FROM tblCredentials WHERE ID = {id}").Split('|');
        Assert.Equal("n3", row[0]);
        // Matching new passwords are stored encrypted, and the status stays 0.
        AssertEncrypted(row[1], "abcd");
        Assert.Equal("0", row[2]);
        PostBack(url, ("txtCredID", id.ToString()), ("txtName", "n3"), ("txtLogin", "edit-save3"), ("txtPassword1", ""), ("txtPassword2", ""));
        // Two empty boxes clear the password and set the status to 1.
        Assert.Equal("|1", site.Sql($"SELECT Password, CredentialStatus FROM tblCredentials WHERE ID = {id}"));
    }

    [Fact]
    public void TheWizardShowsTheDetectedServerDomainRangeAndDateFormat()
    {
        // Seeds a domain setup with a US date format. The finally block restores a workgroup
        // setup, and the assertions after it depend on that restored state.
        site.Sql("UPDATE tsysSetup SET servername = 'SRV1', dnsdomainname = 'corp.example', netbiosname = 'CORP', isdomain = 1, IPRange_min = '10.4.0.1', IPRange_max = '10.4.0.254'; UPDATE uws_preferences SET DateFormat = 'MM/dd/yyyy'");
        try
        {
            string page = Get("Wizard.aspx");
            Assert.Contains("Server: <span id=\"server\">SRV1</span>, domain: <span id=\"domain\">corp.example</span>, NetBIOS name: <span id=\"netbios\">CORP</span>", page);
            Assert.Contains("<span id=\"lblscanningmethod\">Scan devices based on current domain</span>", page);
            Assert.Contains("Logon information for corp.example must possess the rights to query the domain.", page);
            Assert.Contains("value=\"10.4.0.1\" name=\"IPstart\"", page);
            Assert.Contains("value=\"10.4.0.254\" name=\"IPend\"", page);
            Assert.Contains("name=\"ScanUsers\"", page);
            // The stored MM/dd/yyyy format selects the option whose value is American.
            Assert.Contains("<option selected=\"selected\" value=\"American\">MM/dd/yyyy</option>", page);
        }
        finally { site.Sql("UPDATE tsysSetup SET servername = 'localhost', dnsdomainname = '', netbiosname = '', isdomain = 0, IPRange_min = '', IPRange_max = ''; UPDATE uws_preferences SET DateFormat = 'dd/MM/yyyy'"); }
        // With isdomain 0 and empty names the wizard offers IP range scanning, reports that no
        // domain information is available, and leaves out the ScanUsers field.
        string workgroup = Get("Wizard.aspx");
        Assert.Contains("<span id=\"lblscanningmethod\">Scan devices based on IP range</span>", workgroup);
        Assert.Contains("<span id=\"lblDomain\">Domain information unavailable</span>", workgroup);
        Assert.DoesNotContain("name=\"ScanUsers\"", workgroup);
    }

    [Fact]
    public void FinishingTheWizardStoresTheScanOptionsAndEndsSetup()
    {
        // Clears the setup flags and empties the scan jobs, workgroups and ranges, so that the
        // rows the wizard writes can be compared exactly.
        site.Sql("UPDATE tsysSetup SET servername = 'SRV2', DatabaseUpdate = 0, SetupDone = 0, Warranty = 0, WizardDone = 0; DELETE FROM tsysScanJobs; DELETE FROM tsysWorkgroups; DELETE FROM tsysIPScanRanges;");
        try
        {
            var session = site.Session();
            // IP, domain and SSH scanning are switched on, the SSH password is empty, and ISO is
            // chosen as the date format.
            var response = Site.PostBack(session, "Wizard.aspx", ("WindowsUsername", "wiz"), ("WindowsPassword", "pw"), ("WindowsDomain", "corp"),
                ("ScanIP", "on"), ("IPstart", "10.3.0.1"), ("IPend", "10.3.0.20"), ("ScanDom", "on"), ("ScanSSH", "on"), ("SSHusername", "root"), ("SSHpassword", ""),
                ("VMwareusername", "vm"), ("VMwarepassword", "vp"), ("enablewarranty", "on"), ("ddlDateFormat", "ISO"));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains("<option selected=\"selected\" value=\"ISO\">", response.Content.ReadAsStringAsync().Result);
            string[] creds = site.Sql("SELECT WindowsUser, WindowsPassword, WindowsDomain, SshUser, SshPassword FROM tsysScanCredentials").Split('|');
            Assert.Equal("wiz", creds[0]);
            AssertEncrypted(creds[1], "pw");
            // The Windows domain is stored encrypted, like the password.
            AssertEncrypted(creds[2], "corp");
            // An empty SSH password is stored as empty text, not encrypted.
            Assert.Equal(new[] { "root", "" }, creds[3..]);
            // The range row holds the server name, the start IP and the end IP.
            Assert.Equal("SRV2|10.3.0.1|10.3.0.20", site.Sql("SELECT * FROM tsysIPScanRanges"));
            // Ordered by job name: IPRANGE targets "start-end", while IPSCAN and two WORKGROUP
            // jobs have no target; IFNULL shows a NULL target as empty.
            Assert.Equal("IPRANGE|10.3.0.1-10.3.0.20 IPSCAN| WORKGROUP| WORKGROUP|", site.Sql("SELECT group_concat(Job || '|' || IFNULL(Target, ''), ' ') FROM (SELECT * FROM tsysScanJobs ORDER BY Job)"));
            Assert.Equal("SRV2|", site.Sql("SELECT * FROM tsysWorkgroups"));
            // DatabaseUpdate stays 0, while SetupDone, Warranty (from enablewarranty) and
            // WizardDone become 1.
            Assert.Equal("0|1|1|1", site.Sql("SELECT DatabaseUpdate, SetupDone, Warranty, WizardDone FROM tsysSetup"));
            // The ISO choice is stored as yyyy-MM-dd for the anonymous user.
            Assert.Equal("yyyy-MM-dd", site.Sql("SELECT DateFormat FROM uws_preferences WHERE UserLogin = 'Anonymous\\Anonymous'"));
        }
        finally { site.Sql("UPDATE tsysSetup SET servername = 'localhost'; UPDATE uws_preferences SET DateFormat = 'dd/MM/yyyy'"); }
    }

    /// <summary>
    /// Each case renames one row in objects by prefixing it with x, so the wizard step that matches
    /// it fails. The step's option is switched on, and the first case posts a field with an empty
    /// name. The case expects its own message, and WizardDone stays 0.
    /// </summary>
    [Theory]
    [InlineData("LsLogin", "", "Error adding scan credentials.")]
    [InlineData("LsLoginSSH", "ScanSSH", "Error adding SSH credentials.")]
    [InlineData("LsLoginVMware", "ScanVMware", "Error adding VMware credentials.")]
    [InlineData("LsIpRangeAdd", "ScanIP", "Error adding IP range.")]
    public void AFailedWizardStepStopsSetupWithItsMessage(string statement, string option, string message)
    {
        // WizardDone is reset first so the wizard runs its steps again.
        site.Sql($"UPDATE tsysSetup SET WizardDone = 0; UPDATE objects SET name = 'x{statement}' WHERE name = '{statement}'");
        try
        {
            var response = Site.PostBack(site.Session(), "Wizard.aspx", ("WindowsUsername", "w"), ("WindowsPassword", ""), ("WindowsDomain", "d"),
                ("SSHpassword", ""), ("VMwarepassword", ""), ("IPstart", "10.2.0.1"), ("IPend", "10.2.0.2"), (option, "on"));
            Assert.Equal(message, Error(response));
            Assert.Equal("0", site.Sql("SELECT WizardDone FROM tsysSetup"));
        }
        finally { site.Sql($"UPDATE objects SET name = '{statement}' WHERE name = 'x{statement}'"); }
    }
}
