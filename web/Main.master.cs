/*
 * Builds the site frame in two lifecycle steps. At Init, one helper call fills the tab, domain,
 * device and asset-group tables, the two check flags and the two version strings. At PreRender,
 * after the page's Load and event handlers have run, the four tables are bound to their controls.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;

namespace LS.Pages
{
    /// <summary>
    /// The main master page: the site frame with the tab bar, the domain, device and asset-group menus and the notices.
    /// </summary>
    public class MainMasterPage : System.Web.UI.MasterPage
    {
        /// <summary>
        /// dsTabs is public, unlike the other tables, so code outside the master page can reach it
        /// through a reference to this master page.
        /// </summary>
        public DataTable dsTabs;
        protected DataTable dsdomains, dsdevices, dsassetgroups;
        protected bool browsercheck, updatecheck;
        protected string webversion, serviceversion;
        protected Repeater tabs;
        protected GridView domains, devices, assetgroups;

        protected void Page_Init(object sender, EventArgs e)
        {
            // browsercheck is passed by ref, so the helper receives its current value (false
            // unless set earlier) and may change it. Every other result is an out argument, which
            // the helper must assign.
            LS.WS.MainMaster.Init(sender, e, out dsTabs, out dsdomains, out dsdevices, out dsassetgroups, ref browsercheck, out updatecheck, out webversion, out serviceversion);
        }

        protected void Page_PreRender(object sender, EventArgs e)
        {
            tabs.DataSource = dsTabs;
            domains.DataSource = dsdomains;
            devices.DataSource = dsdevices;
            assetgroups.DataSource = dsassetgroups;
            tabs.DataBind();
            domains.DataBind();
            devices.DataBind();
            assetgroups.DataBind();
        }
    }
}
