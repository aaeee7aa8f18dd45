using System;

namespace LS.Pages
{
    /// <summary>
    /// Action page of GARTATRO.CF.AuthorActions: empty markup, the helper writes the answer.
    /// </summary>
    public class AuthorActions : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            GARTATRO.CF.AuthorActions.Load(sender, e);
        }
    }
}
