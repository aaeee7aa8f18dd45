using System;
using System.Web.UI.WebControls;

namespace LS.Pages
{
    /// <summary>
    /// The console's licence key: shows the stored key; a postback tests the posted key and answers JSON.
    /// </summary>
    public class LicenseSaveKey : System.Web.UI.Page
    {
        protected TextBox licensekey;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.LicenseSaveKey.Load(ref licensekey);
            // A postback is answered with the JSON result alone.
            if (IsPostBack)
                Response.End();
        }
    }
}
