/*
 * Builds the asset edit form. LS.WS.EditAsset.Load fills the lookup tables, the date format and
 * the asset id, and the group, state and scan server tables become grid sections through the
 * master page's Show.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LS.Pages
{
    /// <summary>
    /// The asset edit page (EditAsset.aspx?ASSETID=n, or ?ACTION=NEW for a new asset): the form, and its save.
    /// </summary>
    public class AssetEdit : Page
    {
        protected DataTable dsGroups, dsStatelist, dsAllGroups, dsAssetTypes, dsScanservers;
        /// <summary>
        /// This is the jQuery date format used unless Load replaces it through its ref argument.
        /// </summary>
        protected string dateformat4Jquery = "yy-mm-dd";
        protected int asid;
        protected PlaceHolder sections;
        /// <summary>
        /// Because it is static readonly, one array is built once and serves every request, and the
        /// reference cannot be replaced.
        /// </summary>
        protected static readonly string[] Fields = { "Serial number", "Asset tag", "ADName", "FDQN", "Manufacturer", "System model", "System type", "System family", "System version", "System SKU number", "Processor type", "Processor speed", "Processor count", "Total RAM", "MACAddresses", "Domain role", "Boot configuration", "Sites", "Operating system", "License status", "Service pack", "BIOS Manufacturer", "BIOS Description", "BIOS Version", "Primary user", "Local Administrators group", "Driver company", "Video memory", "Videomode description", "Driver version", "Dedicated graphics memory", "Resolution", "Ralvorix server", "OSComment", "Scanserverscanid", "Installation date", "BIOS Release date", "Purchase date", "Driver date", "Warranty date" };
        protected static readonly string[] Flags = { "BIOS Updated", "BIOS Sign", "BIOS Reconfirmed", "Virtual machine", "Portable" };

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.WS.EditAsset.Load(sender, e, ref dsGroups, ref dsStatelist, ref dsAllGroups, ref dsAssetTypes, ref dsScanservers, ref dateformat4Jquery, ref asid);
            // A section is added only for a table that Load left non-null, and dsAllGroups and
            // dsAssetTypes get no section here.
            AssetMasterPage.Show(sections, "assetgroups", dsGroups);
            AssetMasterPage.Show(sections, "states", dsStatelist);
            AssetMasterPage.Show(sections, "scanservers", dsScanservers);
        }
    }
}
