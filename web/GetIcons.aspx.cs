using System;

namespace LS.Pages
{
    /// <summary>
    /// The small icons (images/icons/small) as JSON, for the icon pickers.
    /// </summary>
    public class GetIcons : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.GetIcons.Load();
        }
    }
}
