using System;

namespace LS.Pages
{
    /// <summary>
    /// Action page of GARTATRO.CF.AssetpagesActions: empty markup, the helper writes the answer.
    /// </summary>
    public class AssetpagesActions : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            GARTATRO.CF.AssetpagesActions.Load(sender, e);
        }
    }
}
