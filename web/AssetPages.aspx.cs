using System;
using System.Data;
using System.IO;
using System.Web.UI.WebControls;

namespace LS.Pages
{
    /// <summary>
    /// Configuration of the asset pages: custom asset actions, views, asset links, the action files and the downloads folder.
    /// </summary>
    public class AssetPages : System.Web.UI.Page
    {
        protected DataTable tsysactions, tsysCustomNames, tsysassetlinks, tsysconfig;
        protected FileInfo[] iconlist;
        protected GridView actions, views, assetlinks;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.AssetPages.Load(ref tsysactions, ref tsysCustomNames, ref tsysassetlinks, ref iconlist, ref tsysconfig);
            actions.DataSource = tsysactions;
            views.DataSource = tsysCustomNames;
            assetlinks.DataSource = tsysassetlinks;
            DataBind();
        }
    }
}
