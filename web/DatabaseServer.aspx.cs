using System;
using System.Data;

namespace LS.Pages
{
    /// <summary>
    /// The settings of a scan server: logging, LDAP, agent, FTP and SQL instance. The page's script
    /// posts the fields under the controls' IDs.
    /// </summary>
    public class DatabaseServer : System.Web.UI.Page
    {
        protected string servername, scanserver;
        protected DataTable servers;

        protected void Page_Load(object sender, EventArgs e)
        {
            GARTATRO.CF.DatabaseServer.Load(ref servername, ref scanserver, ref servers);
        }
    }
}
