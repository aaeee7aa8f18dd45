using System;

namespace LS.Pages
{
    /// <summary>
    /// The asset picker and the members of an asset group as JSON, and the staging of assets to add.
    /// </summary>
    public class Assetgroupjson : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.Assetgroupjson.Load();
        }
    }
}
