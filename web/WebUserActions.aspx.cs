using System;

namespace LS.Pages
{
    /// <summary>
    /// Action page of LS.CF.WebUserActions: empty markup, the helper writes the answer.
    /// </summary>
    public class WebUserActions : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.WebUserActions.Load(sender, e);
        }
    }
}
