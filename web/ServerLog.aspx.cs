/*
 * One helper call fills the scan server list, the chosen server name and its log table. Only the
 * log table is bound to the grid; servers and scanserver are left unbound here.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;

namespace LS.Pages
{
    /// <summary>
    /// The log of a scan server.
    /// </summary>
    public class ServerLog : System.Web.UI.Page
    {
        protected DataTable servers, result;
        protected string scanserver;
        protected GridView log;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.ServerLog.Load(ref servers, ref scanserver, ref result);
            log.DataSource = result;
            log.DataBind();
        }
    }
}
