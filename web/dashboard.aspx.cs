using System;
using System.Data;

namespace LS.Pages
{
    /// <summary>
    /// The configuration of the dashboard: its pages, its report pages and the advanced settings.
    /// </summary>
    public class DashboardPages : System.Web.UI.Page
    {
        protected DataTable Advancedsettings, Pages, Reportpages;

        protected void Page_Load(object sender, EventArgs e)
        {
            GARTATRO.CF.Dashboard.Load(ref Advancedsettings, ref Pages, ref Reportpages);
        }
    }
}
