using System;
using System.Data;
using System.Web.UI.WebControls;

namespace LS.Pages
{
    /// <summary>
    /// The asset-groups page: the scan ranges, the groups, the standard groups and the assets staged to be added.
    /// </summary>
    public class AssetGroups : System.Web.UI.Page
    {
        protected DataTable iprangeLocations, assetgroups, assetstandardgroups;
        protected GridView ranges, groups, standardgroups, staged;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.AssetGroups.Load(ref iprangeLocations, ref assetgroups, ref assetstandardgroups);
            ranges.DataSource = iprangeLocations;
            groups.DataSource = assetgroups;
            standardgroups.DataSource = assetstandardgroups;
            staged.DataSource = LS.CF.Assetgroupjson.Addassets();
            DataBind();
        }
    }
}
