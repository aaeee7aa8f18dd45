using System;

namespace LS.Pages
{
    /// <summary>
    /// The actions of the ActiveX clean-up grid.
    /// </summary>
    public class Activex_Actions : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.ActiveX_ActivexActions.Load(sender, e);
        }
    }
}
