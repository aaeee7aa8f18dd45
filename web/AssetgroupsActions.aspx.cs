using System;

namespace LS.Pages
{
    /// <summary>
    /// The actions of the asset-groups page: add, update, rename and delete groups and ranges, add and remove assets.
    /// </summary>
    public class AssetgroupsActions : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.AssetgroupsActions.Load(sender, e);
        }
    }
}
