/*
 * Drives a widget that shows one stored report. A save request stores the selected report's ID and
 * name plus the height and row-limit text as XML state; otherwise the stored state is loaded. Both
 * paths then run filloutmembers, which fills the report list, runs the chosen report into result
 * and sets the row count and the column flags.
 */
namespace LS.Widgets {
    using System;
    using System.Data;
    using System.Xml.Linq;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Web;

    public static class OneReport {
        public static void Load(object sender, EventArgs e, ref HtmlForm WidgetForm, ref Int32 count, ref DataTable dschanges, ref string errormessage, ref bool hasassetid, ref bool hasthestate, ref string height, ref DataTable result, ref string title, ref DropDownList report, ref TextBox txtheight, ref TextBox txttop, ref Int32 top) {

            BaseControl dashboard = (BaseControl)HttpContext.Current.Handler;

            WidgetForm.Action = dashboard.FormAction;

            if (dashboard.IsSaveState()) {
                dashboard.State = new XElement("Widget", string.Empty);

                dashboard.State.Add(new XElement("ReportID", report.SelectedValue));
                dashboard.State.Add(new XElement("Title", report.SelectedItem.Text));
                dashboard.State.Add(new XElement("Height", txtheight.Text));
                dashboard.State.Add(new XElement("Top", txttop.Text));

                dashboard.SaveState();

                filloutmembers(ref count, ref errormessage, ref hasassetid, ref hasthestate, ref height, ref result, ref title, ref report, ref txtheight, ref txttop, ref top);
            } else {
                dashboard.LoadState();
                filloutmembers(ref count, ref errormessage, ref hasassetid, ref hasthestate, ref height, ref result, ref title, ref report, ref txtheight, ref txttop, ref top);
            }
        }

        private static void filloutmembers(ref Int32 count, ref string errormessage, ref bool hasassetid, ref bool hasthestate, ref string height, ref DataTable result, ref string title, ref DropDownList report, ref TextBox txtheight, ref TextBox txttop, ref Int32 top) {

            BaseControl dashboard = (BaseControl)HttpContext.Current.Handler;

            string sql = "SELECT ReportID, ReportName FROM tblReporting WHERE Category = '' ORDER BY ReportName";
            var dt = DB.ExecuteDataset(sql);
            report.DataSource = dt;
            report.DataTextField = "ReportName";
            report.DataValueField = "ReportID";
            // top starts at 100, but int.TryParse sets it to 0 when the stored Top is not an
            // integer, so a stored "abc" yields 0 rather than 100.
            top = 100;
            if (dashboard.State == null) {

                height = "175";
                txttop.Text = "100";
                result = new DataTable();
            } else {
                try {
                    int.TryParse(dashboard.State.Element("Top").Value, out top);
                } catch {
                }
                height = dashboard.State.Element("Height").Value;
                // The selection is set only when the stored report still appears among the listed
                // reports; the report itself is run at the next step either way.
                foreach (DataRow row in dt.Rows)
                    if (row["ReportID"].ToString() == dashboard.State.Element("ReportID").Value)
                        report.SelectedValue = dashboard.State.Element("ReportID").Value;
                result = DB.ExecuteReport(dashboard.State.Element("ReportID").Value, out errormessage);
                title = dashboard.State.Element("Title").Value;
            }

            // Binding comes after SelectedValue is set, so the saved report ends up selected in
            // the bound list.
            report.DataBind();
            txtheight.Text = height;
            txttop.Text = top.ToString();

            if (result.Columns.Contains("Your State")) {
                hasthestate = true;
            }
            count = result.Rows.Count;
            if (result != null) {
                if (result.DefaultView.Table.Columns["AssetID"] != null) {
                    // Moves AssetID to the first column when the report has one.
                    result.Columns["AssetID"].SetOrdinal(0);
                }
                // hasassetid becomes true only if the table has at least one row and an AssetID
                // column; an empty table or a missing column throws and the flag keeps its value.
                try {
                    result.Rows[0]["AssetID"].ToString();
                    hasassetid = true;
                } catch (Exception) {

                }
            }
        }



    }
}
