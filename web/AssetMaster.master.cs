/*
 * Acts as the master page of the asset pages. Page_Init hands its fields to
 * LS.WS.AssetMaster.Init, which fills the asset tables and the page flags. Page_PreRender runs
 * after the content page's Load and turns the tables it lists into grid sections. Content pages
 * use Show for their own sections and reach dsAsset through Master.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LS.Pages
{
    /// <summary>
    /// The master page of the asset details and edit pages: the asset's header and the sections LS.WS.AssetMaster loads.
    /// </summary>
    public class AssetMasterPage : MasterPage
    {
        /// <summary>
        /// Public so the asset details page can pass it by ref from its Load, after Init has filled
        /// it here.
        /// </summary>
        public DataTable dsAsset;
        protected DataTable dsActiveDirectory, dsAdvanced, dsAssetVendor, dsBasic, dsCustomNames, dsDiskspace, dsErrors, dsToners, dsWindowsNetwork, dsOnlyIpAndMac, dsWolconfig, dsSNMPInterfaces, dsVmwareInfo, dsVmwareDisk, dsVmwareGuest, dsDoNotScan;
        protected DataTable dsVmwareNetwork = new DataTable();
        protected string actionpath = string.Empty, currentpage, assetimage;
        protected bool hasErrors, editing, newasset;
        protected ContentPlaceHolder assethead;
        protected PlaceHolder sections;

        protected void Page_Init(object sender, EventArgs e)
        {
            // This runs in Init, so the tables are set before the content page's Page_Load passes
            // dsAsset on.
            LS.WS.AssetMaster.Init(sender, e, ref actionpath, ref dsActiveDirectory, ref dsAdvanced, ref dsAsset, ref dsAssetVendor, ref dsBasic, out dsCustomNames, ref dsDiskspace, ref dsErrors, ref dsToners, ref dsWindowsNetwork, ref dsOnlyIpAndMac, ref dsWolconfig, ref dsSNMPInterfaces, ref dsVmwareInfo, ref dsVmwareDisk, ref dsVmwareNetwork, ref dsVmwareGuest, ref dsDoNotScan, ref hasErrors, ref editing, out newasset, out currentpage, ref assethead, out assetimage);
        }

        protected void Page_PreRender(object sender, EventArgs e)
        {
            // Each call adds a section only if Init left its table non-null, and the order of
            // these calls is the order of the sections.
            Show(sections, "errors", dsErrors);
            Show(sections, "vendor", dsAssetVendor);
            Show(sections, "donotscan", dsDoNotScan);
            Show(sections, "network", dsWindowsNetwork);
            Show(sections, "activedirectory", dsActiveDirectory);
            Show(sections, "diskspace", dsDiskspace);
            Show(sections, "ipmac", dsOnlyIpAndMac);
            Show(sections, "snmpinterfaces", dsSNMPInterfaces);
            Show(sections, "toners", dsToners);
            Show(sections, "vmwareinfo", dsVmwareInfo);
            Show(sections, "vmwaredisk", dsVmwareDisk);
            Show(sections, "vmwareguest", dsVmwareGuest);
            Show(sections, "customnames", dsCustomNames);
        }

        /// <summary>Adds a section with the rows of a table that was loaded; a table left null shows nothing.</summary>
        public static void Show(Control into, string id, DataTable table)
        {
            // A null table means the section was not loaded, while an empty one still shows its
            // header row.
            if (table == null) return;
            var grid = new GridView { ID = id, DataSource = table, ShowHeaderWhenEmpty = true };
            into.Controls.Add(grid);
            grid.DataBind();
        }
    }
}
