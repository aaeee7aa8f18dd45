using System;

namespace LS.Pages
{
    /// <summary>
    /// Action page of LS.CF.ItemwaitTimeActions: empty markup, the helper writes the answer.
    /// </summary>
    public class ItemwaitTimeActions : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.ItemwaitTimeActions.Load(sender, e);
        }
    }
}
