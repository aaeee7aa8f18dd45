using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml.Linq;

namespace LS.Pages
{
    /// <summary>
    /// The dashboard reports widget: the reports of one dashboard report page.
    /// </summary>
    public class DashboardWidget : LS.BaseControl
    {
        protected HtmlForm WidgetForm;
        protected DropDownList SelectPage;
        protected DataTable dspages, dsreports;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.Widgets.DashBoard.Load(sender, e, ref WidgetForm, ref SelectPage, ref dspages, ref dsreports);
        }
    }
}
