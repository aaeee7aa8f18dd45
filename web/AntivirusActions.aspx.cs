using System;

namespace LS.Pages
{
    /// <summary>
    /// The actions of the antivirus widget's grid.
    /// </summary>
    public class AntivirusActions : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.AntivirusActions.Load(sender, e);
        }
    }
}
