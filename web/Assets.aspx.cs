/*
 * Loads every asset into tblAssets through LS.WS.Assets and binds the whole table to the assets
 * grid in one pass, with no paging.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;

namespace LS.Pages
{
    /// <summary>
    /// The asset list: every asset, unpaged.
    /// </summary>
    public class Assets : System.Web.UI.Page
    {
        protected DataTable tblAssets;
        protected GridView assets;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.WS.Assets.Load(out tblAssets);
            assets.DataSource = tblAssets;
            assets.DataBind();
        }
    }
}
