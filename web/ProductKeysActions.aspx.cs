using System;

namespace LS.Pages
{
    /// <summary>
    /// Product keys: add, delete, count and flag changes, answered as JSON or text.
    /// </summary>
    public class ProductKeysActions : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.ProductKeysActions.Load(sender, e);
        }
    }
}
