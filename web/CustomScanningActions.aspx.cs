using System;

namespace LS.Pages
{
    /// <summary>
    /// Action page of GARTATRO.CF.CustomScanningActions: empty markup, the helper writes the answer.
    /// </summary>
    public class CustomScanningActions : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            GARTATRO.CF.CustomScanningActions.Load(sender, e);
        }
    }
}
