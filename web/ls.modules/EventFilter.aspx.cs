/*
 * Passes the form, the filter XML, the lookup tables, the result table, the title, the height and
 * the settings text boxes by ref to one helper on each load. The helper fills the event list and
 * the lookups, and the class binds nothing itself.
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
    /// The event log widget: the latest events that pass the widget's filters.
    /// </summary>
    public class EventFilterWidget : LS.BaseControl
    {
        protected HtmlForm WidgetForm;
        protected DataTable domainroles, ntlogfiles, result, sources;
        protected XElement filters;
        protected string height, title;
        protected TextBox txtdays, txttitle, txttop, txtheight, nrFilters;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.Widgets.Eventfilter.Load(sender, e, ref WidgetForm, ref domainroles, ref filters, ref height, ref ntlogfiles, ref result, ref sources, ref title, ref txtdays, ref txttitle, ref txttop, ref txtheight, ref nrFilters);
        }
    }
}
