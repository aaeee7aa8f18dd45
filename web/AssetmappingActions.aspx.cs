using System;
using System.Web.UI.WebControls;

namespace LS.Pages
{
    /// <summary>
    /// The actions of the asset-mapping tree. Only the group dropdown (actionid=getgroups, not posted
    /// back) is this page's HTML; every other action answers JSON or text alone.
    /// </summary>
    public class AssetmappingActions : System.Web.UI.Page
    {
        protected DropDownList ddlGroupNodes;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.AssetmappingActions.Load(sender, e);
            if (IsPostBack || Request["actionid"] != "getgroups") Response.End();
        }
    }
}
