/*
 * Builds a chart widget from a stored graph report. On a save postback it records the user's
 * choices as widget state; otherwise it loads the saved state. In both cases the private loader
 * binds the report list, checks the chosen report against the graph reports offered to widgets,
 * runs it and turns the resulting table into JSON-like strings for the chart script. The first
 * column of the table supplies the category labels (ticks), and in column and bar form each
 * further column is a series named by its column name (legend). Results reach the page through ref
 * parameters, so the caller's fields and controls are filled in place.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Text;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Script.Serialization;

namespace LS.Widgets {
    public static class Chart {

        /// <summary>
        /// Entry point for the widget's page load. The widget is the current HTTP handler cast to
        /// BaseControl, whose State element carries the settings between requests.
        /// </summary>
        public static void Load(object sender, System.EventArgs e, ref HtmlForm WidgetForm, ref String MyCount, ref String MyUrl, ref List<String> chartdata, ref String chartoptions, ref String charttypeselected, ref DataTable data, ref String error, ref Int32 height, ref String legend, ref String legendposition, ref Boolean showdata, ref Boolean showlegend, ref String ticks, ref String title, ref CheckBox chkdatatable, ref CheckBox chkShowlegend, ref DropDownList drplegendposition, ref DropDownList report, ref TextBox txtheight, ref RadioButtonList charttype, ref DataGrid tabledata) {
            var context = System.Web.HttpContext.Current;
            var MyWidget = (BaseControl)System.Web.HttpContext.Current.Handler;
            WidgetForm.Action = MyWidget.FormAction;

            // State
            if (MyWidget.IsSaveState()) {
                // Report, type and height come from the raw request values, while the checkbox and
                // dropdown values come from the controls; each one is stored as text in the
                // lswidget element.
                MyWidget.State = new XElement("lswidget", string.Empty);
                MyWidget.State.Add(new XElement("report", context.Request["report"]));
                MyWidget.State.Add(new XElement("type", context.Request["type"]));
                MyWidget.State.Add(new XElement("height", context.Request["height"]));
                MyWidget.State.Add(new XElement("showdata", chkdatatable.Checked));
                MyWidget.State.Add(new XElement("showlegend", chkShowlegend.Checked));
                MyWidget.State.Add(new XElement("legendposition", drplegendposition.SelectedValue));
                MyWidget.SaveState();
                // After saving, the loader runs with the new state, so this response already
                // reflects the submitted settings.
                MyWidget_LoadState(ref chartdata, ref chartoptions, ref charttypeselected, ref data, ref error, ref height, ref legend, ref legendposition, ref showdata, ref showlegend, ref ticks, ref title, ref chkdatatable, ref chkShowlegend, ref drplegendposition, ref report, ref txtheight, ref charttype, ref tabledata);
                return;
            }
            // LoadState must run before the loader, which reads MyWidget.State and treats null as
            // no saved configuration.
            MyWidget.LoadState();
            MyWidget_LoadState(ref chartdata, ref chartoptions, ref charttypeselected, ref data, ref error, ref height, ref legend, ref legendposition, ref showdata, ref showlegend, ref ticks, ref title, ref chkdatatable, ref chkShowlegend, ref drplegendposition, ref report, ref txtheight, ref charttype, ref tabledata);
        }

        static void MyWidget_LoadState(ref List<String> chartdata, ref String chartoptions, ref String charttypeselected, ref DataTable data, ref String error, ref Int32 height, ref String legend, ref String legendposition, ref Boolean showdata, ref Boolean showlegend, ref String ticks, ref String title, ref CheckBox chkdatatable, ref CheckBox chkShowlegend, ref DropDownList drplegendposition, ref DropDownList report, ref TextBox txtheight, ref RadioButtonList charttype, ref DataGrid tabledata) {
            var MyWidget = (BaseControl)System.Web.HttpContext.Current.Handler;
            // Only graph reports that are not reserved and are flagged for widgets are listed,
            // ordered by title; this table fills the dropdown and is also used to check the
            // selected report.
            var reports = DB.ExecuteDataset("SELECT ARH_Id, ARH_Title FROM AssetReportHeaders WHERE ARH_ReserveD=0 AND ARH_Category='Graph Reports' AND ARH_AvailableInWidgets ORDER BY ARH_Title");
            // With no state, only the report list and the default control values are set up and no
            // chart data is produced.
            if (MyWidget.State == null) {
                error = "?folder=Graphs&requestType=Graph";
                // Reports
                report.DataSource = reports;
                report.DataTextField = "ARH_Title";
                report.DataValueField = "ARH_Id";
                report.DataBind();
                // Defaults            
                txtheight.Text = "640";
                charttype.SelectedValue = "columns";
                drplegendposition.SelectedValue = "Bottom";
                return;
            }
            if (reports.Rows.Count > 0) {
                // Defaults
                if (MyWidget.State == null) {
                    MyWidget.State = new XElement("lswidget", string.Empty);
                    MyWidget.State.Add(new XElement("report", reports.Rows[0]["ARH_Id"]));
                    MyWidget.State.Add(new XElement("type", "columns"));
                    MyWidget.State.Add(new XElement("height", "640"));
                    MyWidget.State.Add(new XElement("showdata", false));
                    MyWidget.State.Add(new XElement("showlegend", false));
                    MyWidget.State.Add(new XElement("legendposition", "Bottom"));
                }
                // Load state
                var reportId = MyWidget.State.Element("report").Value;
                charttypeselected = MyWidget.State.Element("type").Value;
                showdata = Boolean.Parse(MyWidget.State.Element("showdata").Value);
                showlegend = Boolean.Parse(MyWidget.State.Element("showlegend").Value);
                legendposition = MyWidget.State.Element("legendposition").Value;
                chkShowlegend.Checked = showlegend;
                chkdatatable.Checked = showdata;
                drplegendposition.SelectedValue = legendposition;
                // Selected report must be one of the graph reports available in widgets
                DataRow reportRow = null;
                // Compares each ARH_Id as text with the trimmed stored id (ordinal,
                // case-sensitive), so a saved report that is no longer in this list is rejected.
                foreach (DataRow row in reports.Rows) {
                    if (String.Equals(Convert.ToString(row["ARH_Id"]), reportId.Trim(), StringComparison.Ordinal)) {
                        reportRow = row;
                        break;
                    }
                }
                // The matched row also gives the dialog title, which is its ARH_Title with the
                // first six characters removed; Remove throws if a title is shorter than six
                // characters.
                if (reportRow == null) {
                    error = "This report is not available.";
                    return;
                }
                // Get graph report
                data = DB.ExecuteReport(reportId, out error);
                // Title for report dialog
                title = reportRow["ARH_Title"].ToString().Remove(0, 6);
                // Show table report dialog
                if (showdata) {
                    // The raw report table is bound to the grid only when the user chose to show
                    // data.
                    tabledata.DataSource = data;
                    tabledata.DataBind();
                }
                // Reports
                report.DataSource = reports;
                report.DataTextField = "ARH_Title";
                report.DataValueField = "ARH_Id";
                report.DataBind();
                // SelectedValue is set after DataBind so that the matching item already exists in
                // the list.
                report.SelectedValue = reportId;
                // Load data
                charttype.SelectedValue = charttypeselected;
                txtheight.Text = MyWidget.State.Element("height").Value;
                // A chart needs a label column, at least one value column and at least one row.
                // The converters rely on these checks, since they index column 1 and trim a
                // trailing comma that exists only when rows were written.
                if (data.Columns.Count < 2) {
                    error = "This report does not have enough columns; it must have at least one data column and the first column must be identifier column (ex. date, product name).";
                    return;
                }
                if (data.Rows.Count == 0) {
                    error = "This report does not have enough rows.";
                    return;
                }
                // The type is compared case-insensitively. "bars" and any unknown type both use
                // the bar converter, but an unknown type leaves chartoptions empty.
                switch (charttypeselected.ToLower()) {
                    case "pie":
                        chartoptions = "PieChart";
                        ConvertTableToPieChart(ref data, ref chartdata, ref ticks, ref legend);
                        break;
                    case "columns":
                        chartoptions = "ColumnChart";
                        ConvertTableToColumnChart(ref data, ref chartdata, ref ticks, ref legend);
                        break;
                    case "bars":
                        chartoptions = "ColumnChart";
                        ConvertTableToBarChart(ref data, ref chartdata, ref ticks, ref legend);
                        break;
                    default:
                        chartoptions = string.Empty;
                        ConvertTableToBarChart(ref data, ref chartdata, ref ticks, ref legend);
                        break;
                }
                try {
                    // An empty or non-numeric height falls back to 20 per table cell; for example,
                    // 5 rows by 3 columns gives 300.
                    height = Int32.Parse(txtheight.Text);
                } catch (Exception) {
                    height = data.Rows.Count * data.Columns.Count * 20;
                }
            } else
                error = "The application has no reports available.";
        }

        /// <summary>
        /// Converts the specified DataTable for column chart.
        /// </summary>
        /// <param name="table">Table.</param>
        /// <param name="chartData">Chart data.</param>
        /// <param name="ticks">Ticks.</param>
        /// <param name="legend">Legend.</param>
        static void ConvertTableToColumnChart(ref DataTable table, ref List<String> chartData, ref String ticks, ref String legend) {
            var jss = new JavaScriptSerializer();
            var sb = new StringBuilder();
            // titles holds one label per row, and items holds one name per value column, skipping
            // the first column.
            var titles = new String[table.Rows.Count];
            var items = new String[table.Columns.Count - 1];
            // Store Items for chart
            for (int l = 1; l < table.Columns.Count; l++)
                items[l - 1] = table.Columns[l].ColumnName;
            // Store Chart Data (Legend)            
            chartData = new List<String>();            
            // Each value column becomes one bracketed list of [value,position] pairs, with
            // position counting rows from 1. For example, columns Name, A, B with rows (x,3,5) and
            // (y,4,6) give [[3,1],[4,2]],[[5,1],[6,2]].
            for (int j = 1; j < table.Columns.Count; j++) {
                var k = 0;
                sb.Append('[');
                foreach (DataRow dr in table.Rows) {
                    try {
                        // Values are written in the invariant culture, so decimals use a dot in
                        // the script; a cell that cannot be converted, such as DBNull or text, is
                        // plotted as 0.
                        sb.Append("[" + Convert.ToDouble(dr[j]).ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + (k + 1) + "],");
                    } catch (Exception) {
                        sb.Append("[0," + (k + 1) + "],");
                    }
                    // Row labels are collected only on the first pass over the rows.
                    if (j == 1)
                        titles[k] = dr[0].ToString();
                    k++;
                }
                // Drops the comma after the last pair before closing the series.
                sb.Remove(sb.Length - 1, 1);
                sb.Append("],");
            }
            // Drops the comma after the last series. The series are not wrapped in an outer
            // bracket, and the whole text becomes the single element of chartData.
            sb.Remove(sb.Length - 1, 1);
            // Store Back
            chartData.Add(sb.ToString());            
            // ticks and legend are JSON arrays, for example ["x","y"] and ["A","B"] for the table
            // above.
            ticks = jss.Serialize(titles);
            legend = jss.Serialize(items);
        }

        /// <summary>
        /// Converts the table to pie chart.
        /// </summary>
        /// <param name="table">Table.</param>
        /// <param name="chartData">Chart data.</param>
        /// <param name="ticks">Ticks.</param>
        /// <param name="legend">Legend.</param>
        static void ConvertTableToPieChart(ref DataTable table, ref List<String> chartData, ref String ticks, ref String legend) {
            // Table row titles
            var titles = new String[table.Rows.Count];
            // Chart Script
            var jss = new JavaScriptSerializer();
            // Only the first two columns are used. Each row becomes [label,value] with both cells
            // JSON-serialized, so text is quoted and numbers are not, e.g. [["x",3],["y",4]];
            // legend is left unchanged.
            var sb = new StringBuilder();
            sb.Append('[');
            var j = 0;
            foreach (DataRow dr in table.Rows) {
                sb.Append("[" + jss.Serialize(dr[0]) + ',' + jss.Serialize(dr[1]) + "],");
                titles[j++] = dr[0].ToString();
            }
            // Replaces the trailing comma; because the caller requires at least one row, there is
            // always one to remove.
            sb.Remove(sb.Length - 1, 1);
            sb.Append(']');
            chartData = new List<String>();
            chartData.Add(sb.ToString());            
            ticks = jss.Serialize(titles);
        }

        /// <summary>
        /// Converts the specified DataTable for bar chart.
        /// </summary>
        /// <param name="table">Table.</param>
        /// <param name="chartData">Chart data.</param>
        /// <param name="ticks">Ticks.</param>
        /// <param name="legend">Legend.</param>
        static void ConvertTableToBarChart(ref DataTable table, ref List<String> chartData, ref String ticks, ref String legend) {
            var jss = new JavaScriptSerializer();
            chartData = new List<String>();
            var titles = new String[table.Rows.Count];
            var items = new String[table.Columns.Count - 1];
            // Store Items for chart
            for (int j = 1; j < table.Columns.Count; j++)
                items[j - 1] = table.Columns[j].ColumnName;
            // Store Chart Data (Legend)            
            chartData = new List<String>();
            // Each value column is serialized as a plain JSON array of doubles in row order, one
            // chartData entry per column, with unconvertible cells stored as 0.
            for (int j = 1; j < table.Columns.Count; j++) {
                var k = 0;
                var values = new Double[table.Rows.Count];
                foreach (DataRow dr in table.Rows) {
                    try {
                        values[k] = Convert.ToDouble(dr[j]);
                    } catch (Exception) {
                        values[k] = 0;
                    }
                    if (j == 1)
                        titles[k] = dr[0].ToString();
                    k++;
                }
                chartData.Add(jss.Serialize(values));
            }
            // The per-column arrays are joined with commas, and the joined text replaces entry 0,
            // e.g. [3,4],[5,6]; the later entries still hold their single columns.
            var sb = new StringBuilder();
            foreach (string s in chartData) {
                sb.Append(s);
                sb.Append(',');
            }
            sb.Remove(sb.Length - 1, 1);
            chartData[0] = sb.ToString();
            ticks = jss.Serialize(titles);
            legend = jss.Serialize(items);
        }
    }
}
