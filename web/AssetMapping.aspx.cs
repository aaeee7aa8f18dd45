using System;

namespace LS.Pages
{
    /// <summary>
    /// The scan-range and country view as JSON: the range names (action=rangesearch) or the countries of the scanned assets.
    /// </summary>
    public class AssetMapping : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.AssetMapping.Load();
        }
    }
}
