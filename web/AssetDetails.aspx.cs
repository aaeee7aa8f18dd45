using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LS.Pages
{
    /// <summary>
    /// The asset details page (AssetDetails.aspx?AssetID=n&amp;id=n): its sections, and the asset actions it answers
    /// instead of the page when an action is asked for.
    /// </summary>
    public class AssetDetails : Page
    {
        protected DataTable dsEvents, dsEvents1Comp, dsWhichVmwareHost, dsWhichHyperVHost, DsSSHvolumes, dsMacPartition, dsHyperVGuest, dsWarranty, dsSqlServer;
        protected DataTable dsGroups = new DataTable();
        protected bool assetDashboard, answered;
        protected FileUpload fileup;
        protected TextBox txtdocname;
        protected PlaceHolder sections;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.WS.AssetActions.Load(sender, e, fileup, txtdocname);
            answered = Request["action"] != null;
            if (answered) return;
            LS.WS.Asset.Load(sender, e, ref dsEvents, ref dsEvents1Comp, ref dsGroups, out assetDashboard, ref dsWhichVmwareHost, ref dsWhichHyperVHost, ref DsSSHvolumes, ref dsMacPartition, ref dsHyperVGuest, ref dsWarranty, ref dsSqlServer, ref ((AssetMasterPage)Master).dsAsset);
            AssetMasterPage.Show(sections, "events", dsEvents);
            AssetMasterPage.Show(sections, "events1comp", dsEvents1Comp);
            AssetMasterPage.Show(sections, "groups", dsGroups);
            AssetMasterPage.Show(sections, "vmwarehost", dsWhichVmwareHost);
            AssetMasterPage.Show(sections, "hypervhost", dsWhichHyperVHost);
            AssetMasterPage.Show(sections, "harddisks", DsSSHvolumes);
            AssetMasterPage.Show(sections, "partitions", dsMacPartition);
            AssetMasterPage.Show(sections, "hypervguests", dsHyperVGuest);
            AssetMasterPage.Show(sections, "warranty", dsWarranty);
            AssetMasterPage.Show(sections, "sqlservers", dsSqlServer);
        }

        /// <summary>An action's answer (JSON, a file, or nothing) is the whole response: the page is not rendered after it.</summary>
        protected override void Render(HtmlTextWriter writer)
        {
            if (!answered) base.Render(writer);
        }
    }
}
