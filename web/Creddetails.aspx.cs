/*
 * Shows one credential's details in a grid.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LS.Pages
{
    /// <summary>
    /// The details of one credential (?credid=).
    /// </summary>
    public class Creddetails : Page
    {
        protected GridView gvDetails;

        protected void Page_Load(object sender, EventArgs e)
        {
            // int.Parse throws if credid is missing or not an integer, so such a request fails
            // instead of showing an empty grid.
            gvDetails.DataSource = LS.CF.Credentialsactions.Loadcreddetails(int.Parse(Request["credid"]));
            gvDetails.DataBind();
        }
    }
}
