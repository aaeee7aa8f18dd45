/*
 * Handles the ASP.NET application and session lifecycle events. These cover per-request culture
 * setup and a size limit, one-time application state, per-session user setup, and a catch-all
 * error page. Application_Start fills Application entries (objects, UseQueue, Constring,
 * sqlserverce, connection, updatecheck) that other handlers read later. Session_Start creates the
 * session user and thumbnail cache and marks the update check as not yet done. Application_Error
 * writes an HTML report and then ends the session.
 */
using System;
using System.Collections;
using System.Text;
using System.Web;
namespace LS.WS
{
    public static class Global
    {
        public static void Application_BeginRequest(object sender, EventArgs e)
        {
            HttpContext context = HttpContext.Current;
            // The current number format is captured before the culture swap and put back
            // afterwards, so the thread uses en-US except for number formatting, which keeps its
            // previous settings.
            System.Globalization.NumberFormatInfo currentInfo = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat;
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat = currentInfo;
            // Bodies over 50 MB (52,428,800 bytes) are redirected to Restricted.aspx; Redirect
            // ends the response, so nothing further runs for that request.
            if (context.Request.ContentLength > (50 * 1024 * 1024)) {
                context.Response.Redirect("Restricted.aspx?maxalllowedsize=" + context.Request["htmlidsearchbar"]);
            }
        }
        public static void Application_Start(object sender, EventArgs e)
        {
            HttpContext context = HttpContext.Current;
            // A synchronized Hashtable is stored so concurrent request threads can share it
            // through Application state.
            context.Application["objects"] = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());
            context.Application["UseQueue"] = false;
            context.Application["Constring"] = System.Configuration.ConfigurationManager.ConnectionStrings["WEBDBConnectionString"].ConnectionString;
            // DataDirectory is set to the full path of the Activationlicensekey.txt file under
            // secretdata, not to a folder.
            string strActivationlicensekeyProductpath = context.Server.MapPath("secretdata/") + "Activationlicensekey.txt";
            AppDomain.CurrentDomain.SetData("DataDirectory", strActivationlicensekeyProductpath);
            // sqlserverce becomes true for any provider name other than the SQL Server CE 4.0
            // provider, and only then is a shared connection opened and kept in Application state.
            // QuerybuilderReport.Init reads the same flag to choose the SqlClient metadata
            // provider.
            if (System.Configuration.ConfigurationManager.ConnectionStrings["WEBDBConnectionString"].ProviderName.ToLower() != "system.data.sqlserverce.4.0") {
                context.Application["sqlserverce"] = true;
                context.Application["connection"] = DB.NewDbConnection(HttpContext.Current.Application["Constring"].ToString());
                ((System.Data.IDbConnection)context.Application["connection"]).Open();
            } else {
                context.Application["sqlserverce"] = false;
            }
            context.Application["Constring"] = System.Configuration.ConfigurationManager.ConnectionStrings["WEBDBConnectionString"].ConnectionString;
            System.IO.StreamReader sr = null;
            // updatecheck.php is read as plain text only to find the version marker; a missing
            // file throws here and stops application start.
            sr = System.IO.File.OpenText(context.Server.MapPath("~/updatecheck.php"));
            string strVersion = string.Empty;
            strVersion = sr.ReadToEnd();
            sr.Close();
            int pos = 0;
            // A pos above -1 counts as a match, and then the four characters after the
            // VERSIONMAJOR marker are trimmed and stored; otherwise an empty version is stored.
            pos = Strings.InStr(strVersion, "VERSIONMAJOR");
            if (pos > -1) {
                strVersion = Strings.Mid(strVersion, pos + "VERSIONMAJOR".Length, 4).Trim();
            } else {
                strVersion = string.Empty;
            }
            sr.Dispose();
            sr = null;
            context.Application["updatecheck"] = strVersion;
        }
        public static void Session_Start(object sender, EventArgs e)
        {
            HttpContext context = HttpContext.Current;
            context.Session["Thumbnails"] = new System.Collections.Hashtable();
            // CheckWebsiteAccess runs once on the user from User.Create and again after a WebUser
            // is placed in Session when none was there.
            User.Create();
            User.Current().CheckWebsiteAccess();
            if (context.Session["User"] == null) {
                context.Session["User"] = new WebUser();
            }
            User.Current().CheckWebsiteAccess();
            context.Session["startupdatecheck"] = bool.FalseString;
        }
        public static void Application_Error(object sender, EventArgs e)
        {
            HttpContext context = HttpContext.Current;
            // The SQLUPDATENOTIFY application entry is cleared on every unhandled error.
            context.Application["SQLUPDATENOTIFY"] = null;
            // GetBaseException yields the innermost exception rather than the outer wrapper.
            Exception ex = context.Server.GetLastError().GetBaseException();
            context.Server.ClearError();
            context.Response.Clear();
            context.Response.StatusCode = 500;
            string strerror = string.Empty;
            bool markupmessage = false;
            // Database connection or version problems replace the exception with a prepared
            // message that contains HTML. markupmessage then lets that message be written
            // unencoded, while all other messages are HTML-encoded.
            if (!DB.Connectionsuccess(out strerror)) {
                markupmessage = true;
                ex = new Exception("An error occured, unable to set up a connection with the database.<br /><ul><li>Did you remove the LsWeb_5 database?</li><li>Did you ran the InstallDatabases utility to create the database?</li><li>Double check the connectionstring under the section-keys in web.config.</li></ul>Additional information on the error:<br/><br/>" + strerror + "</code></pre><br/><b>Please do not contact support for this kind of question</b> you can ask your question <a href='http://forum.example/viewforum.php?f=9'>on our forum</a>");
            } else if (!DB.IsVersion50()) {
                markupmessage = true;
                ex = new Exception("An error occured with the latest query. Please update to the latest consoleversion.<br/>Last query: " + strerror + "<br/><br/><b>Please do not contact support for this kind of question</b> you can ask your question <a href='http://forum.example/viewforum.php?f=9'>on our forum</a>");
            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The Main page link is left out when the failing request came from goto.aspx, both
            // here and at the end of the page.
            if (!context.Request.CurrentExecutionFilePath.ToLowerInvariant().Contains("goto.aspx")) {
                sb.Append("<a title=\'Go back\' href=\'" + General.PathPrefix() + "index.aspx\'>Main page</a>");
            }
            sb.Append("<a title=\'Go back\' href=\'" + General.PathPrefix() + "Restricted.aspx\'>Go back</a>");
            sb.Append("An exception happed, please help us by filing a bug report with the error message below on our <a href='http://forum.example/viewforum.php?f=9'>forum</a><br /><br />" + "<div>" + "The url of this page: \"<a href=\'" + HttpUtility.HtmlAttributeEncode(context.Request.Url.ToString()) + "\'>" + HttpUtility.HtmlEncode(context.Request.Url.ToString()) + "</a>\"" + "</div><br />");
            sb.Append("<div>" + "Site: \"" + General.PathPrefix() + "\"</div><br /><div>The error that caused this bug: \"");
            sb.Append(markupmessage ? ex.Message : HttpUtility.HtmlEncode(ex.Message));
            if (ex.StackTrace != null) {
                sb.Append("\"" + "</div><br />" + "<div>" + "The stack trace is: \"");
                sb.Append(HttpUtility.HtmlEncode(ex.StackTrace));
                sb.Append("\", our error occured while we were executing: ");
                sb.Append(HttpUtility.HtmlEncode(Convert.ToString(ex.TargetSite)));
            }
            sb.Append("\"" + "</div><br />" + "<div>" + "This page can be found at: \"");
            sb.Append(HttpUtility.HtmlEncode(ex.HelpLink));
            sb.Append("\"" + "</div><br />");
            if (!context.Request.CurrentExecutionFilePath.ToLowerInvariant().Contains("goto.aspx")) {
                sb.Append("<a title=\'Go back\' href=\'index.aspx\'>Main page</a></div>");
            }
            context.Response.Write(sb.ToString());
            sb.Clear();
            // The session is cleared and abandoned after the page is written, so the next request
            // starts a new session and Session_Start runs again.
            context.Session.Clear();
            context.Session.Abandon();
        }
    }
}
