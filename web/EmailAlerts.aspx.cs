using System;
using System.Data;
using System.Web.UI.WebControls;

namespace LS.Pages
{
    /// <summary>
    /// The e-mail alerts: event alerts, mail groups and the reports they can mail, per site.
    /// </summary>
    public class EmailAlerts : System.Web.UI.Page
    {
        protected DataTable tsysEventAlerts, reports, mailgroups, servers;
        protected string scanserver = string.Empty;
        protected GridView alerts, groups, reportlist;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.EmailAlerts.Load(ref tsysEventAlerts, ref reports, ref mailgroups, ref servers, ref scanserver);
            alerts.DataSource = tsysEventAlerts;
            groups.DataSource = mailgroups;
            reportlist.DataSource = reports;
            alerts.DataBind();
            groups.DataBind();
            reportlist.DataBind();
        }
    }
}
