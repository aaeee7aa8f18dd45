using System;

namespace LS.Pages
{
    /// <summary>
    /// Removes the current user's tab group (POST tabgroup) and answers in JSON.
    /// </summary>
    public class RemoveTab : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LS.WS.RemoveTab.Load(sender, e);
        }
    }
}
