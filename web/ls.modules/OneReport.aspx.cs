/*
 * Passes the widget's form, counts, tables, error text, flags and settings controls by ref to one
 * helper on each load. That helper fills the report rows and settings, and the class binds nothing
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml.Linq;

namespace LS.Pages
{
    /// <summary>
    /// The single report widget: the first rows of one report.
    /// </summary>
    public class OneReportWidget : LS.BaseControl
    {
        protected HtmlForm WidgetForm;
        /// <summary>
        /// top (a number) and txttop (its TextBox) are separate fields, and both are given to the
        /// helper.
        /// </summary>
        protected int count, top;
        protected DataTable dschanges, result;
        protected string errormessage, height, title;
        protected bool hasassetid, hasthestate;
        protected DropDownList report;
        protected TextBox txtheight, txttop;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.Widgets.OneReport.Load(sender, e, ref WidgetForm, ref count, ref dschanges, ref errormessage, ref hasassetid, ref hasthestate, ref height, ref result, ref title, ref report, ref txtheight, ref txttop, ref top);
        }
    }
}
