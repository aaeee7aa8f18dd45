using System;

namespace LS.Pages
{
    /// <summary>
    /// The search box's target (goto.aspx?search=type&amp;fulltextsearch=term): redirects to the page of the search.
    /// </summary>
    public class Goto : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LS.WS.Goto.Load(sender, e);
        }
    }
}
