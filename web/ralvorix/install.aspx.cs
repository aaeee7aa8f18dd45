using System;
using System.Data;
using System.Web.UI.WebControls;

namespace LS.Pages
{
    /// <summary>
    /// The start page of the configuration area: the licence's edition, expiry and status, the versions
    /// of the scanning services and of the console, and whether the browser checks for updates.
    /// </summary>
    public class ConfigurationStart : System.Web.UI.Page
    {
        protected bool FreeOrTrial, updates;
        protected DataTable dsservices;
        protected string licenseEdition, serviceversion, validuntil, webversion;
        protected LicenseStatus licenseStatus;
        protected GridView services;

        protected void Page_Load(object sender, EventArgs e)
        {
            GARTATRO.CF.Default.Load(ref FreeOrTrial, ref dsservices, ref licenseEdition, ref licenseStatus, ref serviceversion, ref validuntil, ref webversion, ref updates);
            services.DataSource = dsservices;
            services.DataBind();
        }
    }
}
