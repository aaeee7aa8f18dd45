using System;

namespace LS.Pages
{
    /// <summary>
    /// A JPEG thumbnail of an uploaded image (ls.modules/Thumbnail.aspx?file=folder&amp;fileName=name&amp;height=n), from ../Files/Uploads/.
    /// </summary>
    public class Thumbnail : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LS.WS.Thumbnailaspx.Load(sender, e);
        }
    }
}
