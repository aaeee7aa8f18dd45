/*
 * Passes every field and control of the chart widget by ref to one helper on each load. That
 * helper fills the chart's data, labels and options and the settings controls. The class itself
 * only declares what the helper fills and binds nothing.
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
    /// The chart widget: draws one of the graph reports.
    /// </summary>
    public class ChartWidget : LS.BaseControl
    {
        protected HtmlForm WidgetForm;
        protected string MyCount, MyUrl, chartoptions, charttypeselected, error, legend, legendposition, ticks, title;
        protected List<string> chartdata;
        protected DataTable data;
        protected int height;
        protected bool showdata, showlegend;
        protected CheckBox chkdatatable, chkShowlegend;
        protected DropDownList drplegendposition, report;
        protected TextBox txtheight;
        protected RadioButtonList charttype;
        protected DataGrid tabledata;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Every argument is by ref, so the helper may read and replace each field, including
            // the control references.
            LS.Widgets.Chart.Load(sender, e, ref WidgetForm, ref MyCount, ref MyUrl, ref chartdata, ref chartoptions, ref charttypeselected, ref data, ref error, ref height, ref legend, ref legendposition, ref showdata, ref showlegend, ref ticks, ref title, ref chkdatatable, ref chkShowlegend, ref drplegendposition, ref report, ref txtheight, ref charttype, ref tabledata);
        }
    }
}
