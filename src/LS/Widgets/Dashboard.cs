/*
 * Lets a dashboard widget show one report page. A save postback stores the selected page id in the
 * widget state and refreshes the widget. A normal load restores the state, binds the list of
 * dashboard pages and loads the distinct reports placed on the chosen page. A missing state
 * defaults to page "0", and the page id from state is passed to the reports query as a parameter.
 */
using System;
using System.Data;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace LS.Widgets {
    public static class DashBoard {

        public static void Load(object sender, System.EventArgs e, ref HtmlForm WidgetForm, ref DropDownList SelectPage, ref DataTable dspages, ref DataTable dsreports) {
            var MyWidget = (BaseControl)System.Web.HttpContext.Current.Handler;
            WidgetForm.Action = MyWidget.FormAction;

            // State
            if (MyWidget.IsSaveState()) {
                MyWidget.State = new XElement("lswidget", string.Empty);
                MyWidget.State.Add(new XElement("page", SelectPage.SelectedValue));
                MyWidget.SaveState();
                // The save path returns here without filling the page or report tables.
                MyWidget.RefreshWidget();
                return;
            }
            MyWidget.LoadState();
            MyWidget_LoadState(ref SelectPage, ref dspages, ref dsreports);
        }

        static void MyWidget_LoadState(ref DropDownList SelectPage, ref DataTable dspages, ref DataTable dsreports) {
            var MyWidget = (BaseControl)System.Web.HttpContext.Current.Handler;
            // The default page "0" is selected in the list only if a page with that id exists, but
            // the reports query still uses it.
            if (MyWidget.State == null) {
                MyWidget.State = new XElement("lswidget", string.Empty);
                MyWidget.State.Add(new XElement("page", "0"));
            }
            dspages = DB.ExecuteDataset("SELECT PAGE_NAME, PAGE_ID FROM AssetReportPages WHERE PAGE_TYPE = 'reports/dashboard' ORDER BY PAGE_NAME");
            SelectPage.DataSource = dspages;
            // SelectedValue is set before DataBind, so it is applied when the list items are
            // created; it is set only to a listed page id, as any other id makes DataBind throw.
            foreach (DataRow page in dspages.Rows)
                if (page["PAGE_ID"].ToString() == MyWidget.State.Element("page").Value)
                    SelectPage.SelectedValue = MyWidget.State.Element("page").Value;
            SelectPage.DataBind();
            // Reports are joined through AssetReports to those on the selected page, excluding
            // reserved ones; DISTINCT removes duplicates when a report appears more than once on
            // the page.
            dsreports = DB.ExecuteDataset("SELECT DISTINCT ARH_Id, ARH_Title FROM AssetReportHeaders INNER JOIN AssetReports ON AR_Report=ARH_Id WHERE ARH_ReserveD=0 AND AR_Page=@AR_Page ORDER BY ARH_Title", DB.NewDBParameter("@AR_Page", MyWidget.State.Element("page").Value));
        }

    }

}
