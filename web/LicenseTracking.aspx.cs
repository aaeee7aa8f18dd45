using System;
using System.Data;
using System.Web.UI.WebControls;

namespace LS.Pages
{
    /// <summary>
    /// Licence tracking: the software licences and the product keys against their use, with the currency symbol.
    /// </summary>
    public class LicenseTracking : System.Web.UI.Page
    {
        protected DataTable tblLicenses, tbloslicenses;
        protected string CurrencySymbol;
        protected GridView licenses, oslicenses;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.LicenseTracking.Load(ref tblLicenses, ref tbloslicenses, ref CurrencySymbol);
            licenses.DataSource = tblLicenses;
            oslicenses.DataSource = tbloslicenses;
            licenses.DataBind();
            oslicenses.DataBind();
        }
    }
}
