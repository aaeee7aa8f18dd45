/*
 * Checks the frame that Default.aspx renders around every page: its tab bar, its tables of assets
 * per domain and per asset type, its group list and a browser warning that a session sees only
 * once.
 */
using System.Text.RegularExpressions;
using Xunit;

[Collection("site")]
public class MainMasterTests
{
    readonly Site site;
    public MainMasterTests(Site site) { this.site = site; }

    [Fact]
    public void TheFrameListsTheTabsAndCountsDomainsDevicesAndGroups()
    {
        site.Sql("INSERT INTO tblAssets (AssetName, AssetType, Domain) VALUES ('pc1', 1, 'CORP'), ('pc2', 1, 'CORP'), ('srv', 2, 'LAB');" +
                 "INSERT INTO AssetGroups (AssetGroupName) VALUES ('Servers');");
        string page = "";
        // The menus are cached application-wide for 30 seconds.
        for (var until = DateTime.Now.AddSeconds(40); !page.Contains("<td>LAB</td>") && DateTime.Now < until; Thread.Sleep(1000))
            page = Regex.Replace(site.Session().GetStringAsync("Default.aspx?id=1").Result, @"\s+", "");
        Assert.Contains("<divid=\"tabs\"><ahref=\"Default.aspx?id=1\">/Overview</a></div>", page);
        Assert.Contains("<td>CORP</td><td>2</td></tr><tr><td>LAB</td><td>1</td>", page);
        // Per asset type, type 1 has pc1 and pc2 and type 2 has srv, giving 2 and 1.
        Assert.Contains("<td>1</td><td>2</td></tr><tr><td>2</td><td>1</td>", page);
        Assert.Contains("<td>Servers</td>", page);
    }

    [Fact]
    public void AnOldInternetExplorerIsWarnedOnceASession()
    {
        var session = site.Session();
        session.DefaultRequestHeaders.Add("User-Agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1)");
        Assert.Contains("id=\"browsercheck\"", session.GetStringAsync("Default.aspx?id=1").Result);
        Assert.DoesNotContain("id=\"browsercheck\"", session.GetStringAsync("Default.aspx?id=1").Result);
        Assert.DoesNotContain("id=\"browsercheck\"", site.Session().GetStringAsync("Default.aspx?id=1").Result);
    }
}
