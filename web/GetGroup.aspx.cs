using System;
using System.Data;
using System.Web.UI.WebControls;

namespace LS.Pages
{
    /// <summary>
    /// The permission groups of the user given by ID, the groups it may still join, and every granted group.
    /// </summary>
    public class GetGroup : System.Web.UI.Page
    {
        protected DataTable result, excluded, freeAssets;
        protected GridView groups, excludedgroups, granted;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.GetGroup.Load(ref result, ref excluded, ref freeAssets);
            groups.DataSource = result;
            excludedgroups.DataSource = excluded;
            granted.DataSource = freeAssets;
            DataBind();
        }
    }
}
