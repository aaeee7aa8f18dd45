using System;
using System.Web.UI.WebControls;

namespace LS.Pages
{
    /// <summary>
    /// The tab-set editor: loads a saved tab set by id and saves the posted one as a new set.
    /// </summary>
    public class AddTabs : System.Web.UI.Page
    {
        protected TextBox txtTabs;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.WS.AddTabs.Load(sender, e, txtTabs);
        }
    }
}
