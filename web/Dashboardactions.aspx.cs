using System;
using System.Data;

namespace LS.Pages
{
    /// <summary>
    /// The actions of the dashboard configuration and of the custom-scan rules (query value "doaction");
    /// shows the host data that getH1D and getH2D load.
    /// </summary>
    public class Dashboardactions : System.Web.UI.Page
    {
        protected DataTable results;

        protected void Page_Load(object sender, EventArgs e)
        {
            GARTATRO.CF.Dashboardactions.Load(ref results);
        }
    }
}
