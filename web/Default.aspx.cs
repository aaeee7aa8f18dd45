/*
 * Renders one dashboard tab. The page hands its fields and controls to LS.WS.Default.Load, which
 * fills the tab and template ids, the widget count and the loader text.
 */
using System;
using System.Data;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace LS.Pages
{
    /// <summary>
    /// The dashboard: one tab of widgets in the columns of its template.
    /// </summary>
    public class Default : System.Web.UI.Page
    {
        protected int tabID, templateID, numberOfWidgets;
        protected string loadertext = string.Empty;
        protected RadioButtonList template;
        protected HtmlGenericControl pageHeader, mainWidgets;
        protected DataList listDiv;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The tab table comes from the master page, which must be a MainMasterPage or the cast
            // throws.
            DataTable dsTabs = ((MainMasterPage)Master).dsTabs;
            LS.WS.Default.Load(sender, e, ref tabID, ref templateID, out numberOfWidgets, ref loadertext, ref dsTabs, template, pageHeader, mainWidgets, listDiv);
        }
    }
}
