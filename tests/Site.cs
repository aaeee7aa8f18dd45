/*
 * Copies the repository's web folder, without its .sdf files, into a temporary folder, starts the
 * start script under bash on a free loopback port, and waits until the console answers. Tests in
 * the "site" collection share one instance: Session gives each its own cookie jar, PostBack and
 * Post send forms, and Sql reads or changes the copy's database directly. Dispose stops the server
 * and deletes the copy and its .run folder.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// A copy of the site folder with a fresh database, served by ./start on a free port for the tests of one run.
/// </summary>
public sealed class Site : IDisposable
{
    public readonly string Web = Path.Combine(Path.GetTempPath(), "console-tests-" + Guid.NewGuid().ToString("N"));
    readonly Process server;
    readonly Uri address;

    public Site()
    {
        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "start"))) root = Path.GetDirectoryName(root);
        foreach (string file in Directory.GetFiles(Path.Combine(root, "web"), "*", SearchOption.AllDirectories))
        {
            if (file.EndsWith(".sdf")) continue;
            string target = Path.Combine(Web, Path.GetRelativePath(Path.Combine(root, "web"), file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        // Port 0 lets the operating system pick a free port; the listener is stopped so the server
        // can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        address = new Uri("http://127.0.0.1:" + port + "/");
        var start = new ProcessStartInfo("bash", Path.Combine(root, "start")) { RedirectStandardOutput = true, RedirectStandardError = true };
        start.Environment["PORT"] = port.ToString();
        start.Environment["WEB"] = Web;
        start.Environment["NOBUILD"] = "1";
        // The server's temporary files go in a sibling .run folder, which Dispose deletes along
        // with the copy.
        start.Environment["TMPDIR"] = Directory.CreateDirectory(Web + ".run").FullName;
        server = Process.Start(start);
        server.BeginOutputReadLine();
        server.BeginErrorReadLine();
        using var probe = new HttpClient();
        for (var until = DateTime.Now.AddSeconds(120); ; Thread.Sleep(500))
        {
            try
            {
                // Polls every 500 ms. Refused connections during startup surface as
                // AggregateException from Result and are ignored.
                if (probe.GetAsync(address + "updatecheck.php").Result.StatusCode == HttpStatusCode.OK) break;
            }
            catch (AggregateException) { }
            // Gives up after 120 seconds, or at once if the script has exited.
            if (DateTime.Now > until || server.HasExited) throw new Exception("The console did not start.");
        }
    }

    /// <summary>A browser session of its own (cookies kept, redirects not followed).</summary>
    public HttpClient Session()
    {
        var client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { BaseAddress = address };
        client.DefaultRequestHeaders.Add("Accept-Language", "de-DE");
        return client;
    }

    /// <summary>Posts the page back with its own hidden fields and the given fields.</summary>
    public static HttpResponseMessage PostBack(HttpClient client, string url, params (string, string)[] fields)
    {
        string page = client.GetStringAsync(url).Result;
        var form = new Dictionary<string, string>();
        // Only matches hidden inputs whose attributes come in the order type, name, id, value.
        // Values are HTML-decoded because the page encodes them. The caller's fields then override
        // any hidden field of the same name.
        foreach (Match m in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
        foreach (var (name, value) in fields) form[name] = value;
        return client.PostAsync(url, new FormUrlEncodedContent(form)).Result;
    }

    /// <summary>Posts the fields as a postback (__EVENTTARGET given) of a page that has no form of its own.</summary>
    public static HttpResponseMessage Post(HttpClient client, string url, params (string, string)[] fields)
    {
        // ASP.NET treats a request carrying __EVENTTARGET as a postback, even when the field is
        // empty.
        var form = new List<KeyValuePair<string, string>> { new("__EVENTTARGET", "") };
        foreach (var (name, value) in fields) form.Add(new(name, value));
        return client.PostAsync(url, new FormUrlEncodedContent(form)).Result;
    }

    /// <summary>Runs SQL on the site's database and answers what sqlite3 prints.</summary>
    public string Sql(string sql)
    {
        var run = Process.Start(new ProcessStartInfo("sqlite3", new[] { Path.Combine(Web, "App_Data", "LsWeb_5.sdf"), sql }) { RedirectStandardOutput = true });
        // Standard output is read before WaitForExit, so a full pipe cannot block sqlite3.
        string output = run.StandardOutput.ReadToEnd().Trim();
        run.WaitForExit();
        return output;
    }

    public void Dispose()
    {
        // Kill(true) ends the whole process tree, including the server that bash started.
        server.Kill(true);
        server.WaitForExit();
        Directory.Delete(Web, true);
        Directory.Delete(Web + ".run", true);
    }
}

[CollectionDefinition("site")]
public class SiteCollection : ICollectionFixture<Site> { }
