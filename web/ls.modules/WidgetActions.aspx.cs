using System;

namespace LS.Pages
{
    /// <summary>
    /// The actions of the report-list widget, answered in JSON.
    /// </summary>
    public class ReportListActions : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LS.Widgets.WidgetActions.Load();
        }
    }
}
