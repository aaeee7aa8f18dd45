using System;

namespace LS.Pages
{
    /// <summary>
    /// Action page of LS.CF.UserpagesActions: empty markup, the helper writes the answer.
    /// </summary>
    public class UserpagesActions : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.UserpagesActions.Load(sender, e);
        }
    }
}
