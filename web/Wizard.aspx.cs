using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LS.Pages
{
    /// <summary>
    /// The first-run wizard: shows the detected server, domain and IP range; Finish stores the scan options.
    /// </summary>
    public class Wizard : Page
    {
        protected string ServerName, DNSDomainName, NetbiosName;
        protected bool IsDomain;
        protected TextBox IPstart, IPend;
        protected Label lblscanningmethod, lblDomain;
        protected CheckBox ScanSSH, ScanIP, ScanVMware, ScanDom, ScanUsers, doUpdate, enablewarranty;
        protected DropDownList ddlDateFormat;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.WS.Wizard.Load(sender, e, ref ServerName, ref DNSDomainName, ref NetbiosName, ref IsDomain, IPstart, IPend, lblscanningmethod, lblDomain, ScanSSH, ScanIP, ScanVMware, ScanDom, ScanUsers, doUpdate, enablewarranty);
        }
    }
}
