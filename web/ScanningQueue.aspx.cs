using System;
using System.Data;
using System.Web.UI.WebControls;

namespace LS.Pages
{
    /// <summary>
    /// The scan queue of a scan server: the addresses waiting for an IP scan and the computers being scanned.
    /// </summary>
    public class ScanningQueue : System.Web.UI.Page
    {
        protected DataTable Ipscanp, Servers, Windowsscanning;
        protected int Ipscanproc, Windowsscanproc;
        protected string Scanserver, license;
        protected DataRow Serverinfo;
        protected GridView IpscanpGrid, WindowsscanningGrid;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.ScanningQueue.Load(ref Ipscanp, ref Ipscanproc, ref Scanserver, ref Serverinfo, ref Servers, ref Windowsscanning, ref Windowsscanproc, ref license);
            IpscanpGrid.DataSource = Ipscanp;
            WindowsscanningGrid.DataSource = Windowsscanning;
            IpscanpGrid.DataBind();
            WindowsscanningGrid.DataBind();
        }
    }
}
