/*
 * Serves report requests chosen by "_function": setting a report's folder value, saving its name
 * and description, and returning a filtered, sorted, paged report listing as JSON. GetType and
 * GetApproved turn stored type and folder codes into small icon img tags. Approved and the listing
 * embed those tags in their JSON output. Handlers read HttpContext.Current directly and write
 * straight to its response, and an unknown _function produces no output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Data;
using System.Web.UI;
using System.Text;


namespace GARTATRO.CF
{
	public static class AuthorActions
	{
		public static void Load(object sender, EventArgs e)
		{
			Page pg = (Page)HttpContext.Current.Handler;
			HttpContext context = HttpContext.Current;

			switch (context.Request["_function"])
			{
				case "ApproveQuery": Approved(); break;
				case "UpdateQuery": Update(); break;
                case "saveQuery": saveQuery(); break;
			}
		}

        /// <summary>
        /// Sets the folder value of one report from state: "true" gives 2, "false" gives 0, and
        /// anything else, including a missing state, keeps the default 1. approve is always one of
        /// these three ints, so concatenating it into the SQL adds no request text. The reply is
        /// the JSON-encoded icon for the new value.
        /// </summary>
        private static void Approved()
        {
            Page pg = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            // Query is parsed outside any try, so a missing or invalid value ends the request with
            // an unhandled exception.
            int Query = Int32.Parse(context.Request["Query"]);

            int approve = 1;

            if (context.Request["state"] == "true")
                approve = 2;
            if (context.Request["state"] == "false")
                approve = 0;

            string sql;

            sql = "Update reports set folder=" + approve + " where reportid=@_id";

            DB.ExecuteNonQuery(sql, DB.NewDBParameter("@_id", Query));

            pg.Response.Write(JSONHelper.ToJSON(GetApproved(approve.ToString())));
        }

        /// <summary>
        /// Stores the report name in display and the description in descript, each falling back to
        /// rowid when missing. Success echoes rowid as plain text. Any failure, including a bad
        /// Query number, returns 500 with the message.
        /// </summary>
        private static void saveQuery()
        {
            Page pg = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            try
            {
                int Query = Int32.Parse(context.Request["Query"]);
                string reportName = context.Request["reportName"] ?? context.Request["rowid"];
                string description = context.Request["reportegenskaber"] ?? context.Request["rowid"];
                
                string sql;

                sql = "Update reports set descript = @_text, display = @_value Where reports.reportid = @_id";
                DB.ExecuteNonQuery(sql, DB.NewDBParameter("@_id", Query), DB.NewDBParameter("@_value", reportName),
                    DB.NewDBParameter("@_text", description));
                pg.Response.Write(context.Request["rowid"]);
            }
            catch (Exception error)
            {
                pg.Response.StatusCode = 500;
                pg.Response.Write(error.Message);
            }
        }

		/// <summary>
		/// Builds one WHERE suffix that is shared by an optional bulk type update and by the
		/// listing query. It then writes JSON holding page, total, records and rows.
		/// </summary>
		private static void Update()
		{
            string fulljoin = string.Empty;
            Page pg = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            // The paging inputs are parsed outside any try, so missing or non-numeric values
            // throw.
            int Query = Int32.Parse(context.Request.Params["reportid"]);
            int ResultPerPage = Int32.Parse(context.Request.Params["perpage"]);
            int pageNumber = Int32.Parse(context.Request.Params["page"]);
            // Each search term is wrapped for a contains match; for example, sales becomes
            // %sales%. A missing term gives %%, which matches any non-null text.
            string sysparameterstring = "%" + context.Request.Params["sysparameterstring"] + "%";
            string sysValue = "%" + context.Request["sysValue"] + "%";
            string username = "%" + context.Request["sysValue1"] + "%";
            string orderColumn = "reportegenskaber";
            string sortDirection = context.Request["sortdirection"];
            string condition = string.Empty;
            string filter = string.Empty;

            // Only these fixed column names ever reach the ORDER BY text. An unknown or missing
            // sortcolumn falls back to reportegenskaber.
            switch (context.Request["sortcolumn"])
            {
                case "0": orderColumn = "types"; break;
                case "1": orderColumn = "reportegenskaber"; break;
                case "2": orderColumn = "reportName"; break;
                case "3": orderColumn = "folder"; break;
                default: orderColumn = "reportegenskaber"; break;
            }

            // Adds a folder condition for the listed values only. Any other folder value leaves
            // the listing unfiltered by folder.
            switch (context.Request["folder"])
            {
                case "final": filter = " and folder = 0"; break;
                case "standard": filter = " and folder = 2"; break;
                case "false": filter = " and folder = 0"; break;
            }

            StringBuilder sb = new StringBuilder();
            sb.Clear();

            fulljoin += condition;
            fulljoin += filter;
            // Every statement that uses this suffix must bind all three LIKE parameters.
            fulljoin += " and (display like @_id or descript like @_value1 or display like @_value2)";

            int typeReport = 0;
            if (context.Request["type"]=="asset")
                typeReport = 1;
            else if (context.Request["type"]=="true")
                typeReport = 2;

            string update;
            // When type is asset or true, every report that matches the same filters gets its
            // types set to 1 or 2 before the listing is read. The returned rows therefore already
            // show the new type.
            if (context.Request["type"] == "asset" || context.Request["type"] == "true")
            {
                update = "update reports set types = @_type where 1=1" + fulljoin;
                DB.ExecuteNonQuery(update, DB.NewDBParameter("@_id", sysparameterstring),
                    DB.NewDBParameter("@_value1", sysValue),
                    DB.NewDBParameter("@_value2", username),
                    DB.NewDBParameter("@_type", typeReport));
            }
            fulljoin = "select reportid as id, types, display as reportName, descript as reportegenskaber, folder from reports where 1=1" + fulljoin;
            // Only an exact "asc" sorts ascending; any other value, null included, sorts
            // descending.
            fulljoin += sortDirection == "asc" ? " order by " + orderColumn + " asc" : " order by " + orderColumn + " desc";
            
            // The second and third arguments are (page − 1) × perpage and perpage; for example,
            // page 3 with 20 per page passes 40 and 20.
            DataTable top10 = DB.ExecuteDataset(fulljoin, (pageNumber - 1) * ResultPerPage, ResultPerPage,
                DB.NewDBParameter("@_id", sysparameterstring),
                DB.NewDBParameter("@_value1", sysValue),
                DB.NewDBParameter("@_value2", username));
            // The same query is run again without those two arguments, and only its row count is
            // kept. That count is used for both total and records.
            int count = DB.ExecuteDataset(fulljoin,
                DB.NewDBParameter("@_id", sysparameterstring),
                DB.NewDBParameter("@_value1", sysValue),
                DB.NewDBParameter("@_value2", username)).Rows.Count;

            sb.Clear();
            string rows = string.Empty;
            int records = count;
            int total = count;
            foreach (DataRow row in top10.Rows)
            {
                // id is written unencoded inside quotes, while description and name are
                // HTML-encoded and then JSON-encoded.
                sb.Append('{');
                sb.Append("\"id\":\"" + row["id"] + "\",");
                sb.Append("\"type\":" + JSONHelper.ToJSON(GetType(row["types"].ToString())) + ",");
                sb.Append(string.Format("\"description\":{0},", JSONHelper.ToJSON(context.Server.HtmlEncode(row["reportegenskaber"].ToString()))));
                sb.Append(string.Format("\"name\":{0},", JSONHelper.ToJSON(context.Server.HtmlEncode(row["reportName"].ToString()))));
                sb.Append("\"approved\":" + JSONHelper.ToJSON(GetApproved(row["folder"].ToString())) + ",");
                sb.Append("\"kind\":\"report\"");
                sb.Append("},");
            }
            rows = sb.ToString();
            // Each object ends with a comma, so the last comma is trimmed. With no rows the string
            // is empty and nothing is removed, which gives "rows":[].
            if (rows.Length > 1)
                rows = rows.Remove(rows.Length - 1);

            sb.Clear();
            sb.Append('{');
            sb.Append("\"page\":");
            sb.Append(pageNumber);
            sb.Append(',');
            sb.Append("\"total\":");
            sb.Append(total);
            sb.Append(',');
            sb.Append("\"records\":");
            sb.Append(records);
            sb.Append(',');
            sb.Append("\"rows\":[");
            sb.Append(rows);
            sb.Append("]}");
            rows = sb.ToString();
            pg.Response.Clear();
            pg.Response.Write(rows);            
		}

		/// <summary>
		/// Maps stored type codes 1 to 4 to a 12-pixel icon img tag. Any other code, including an
		/// empty string, gets the ready icon.
		/// </summary>
		public static string GetType(string type)
		{
			switch (type)
			{
				case "1":
					return "<img align=\"middle\" style=\"width:12px;height:12px;border:0px;padding-bottom:2px;\" src=\"" + General.PathPrefix() + "WS/Img/Treeview/asset_icon_32x32.png\" />";
				case "2":
					return "<img align=\"middle\" style=\"width:12px;height:12px;border:0px;padding-bottom:2px;\" src=\"" + General.PathPrefix() + "WS/Img/Treeview/location.png\" />";
				case "3":
					return "<img align=\"middle\" style=\"width:12px;height:12px;border:0px;padding-bottom:2px;\" src=\"" + General.PathPrefix() + "WS/Img/Treeview/software_64.png\" />";
				case "4":
                    return "<img align=\"middle\" style=\"width:12px;height:12px;border:0px;padding-bottom:2px;\" src=\"" + General.PathPrefix() + "WS/Img/assettypes/Person.png\" />";
				default:
                    return "<img align=\"middle\" style=\"width:12px;height:12px;border:0px;padding-bottom:2px;\" src=\"WS/Img/ready.png\" />";
			}
		}

		/// <summary>
		/// Maps folder codes 0, 2 and 1 to the Final, Standard and User icons. Any other code gets
		/// the ready icon.
		/// </summary>
		public static string GetApproved(string type)
		{
			switch (type)
			{
				case "0":
                    return "<img title=\"Final\" align=\"middle\" style=\"width:12px;height:12px;border:0px;padding-bottom:2px;\" src=\"" + General.PathPrefix() + "WS/Img/Treeview/FinalQuery.gif\" />";
				case "2":
                    return "<img title=\"Standard\" align=\"middle\" style=\"width:12px;height:12px;border:0px;padding-bottom:2px;\" src=\"" + General.PathPrefix() + "WS/Img/Treeview/Standardquery.gif\" />";
				case "1":
                    return "<img title=\"User\" align=\"middle\" style=\"width:12px;height:12px;border:0px;padding-bottom:2px;\" src=\"" + General.PathPrefix() + "WS/Img/Treeview/UserQuery.gif\" />";
				default:
                    return "<img align=\"middle\" style=\"width:12px;height:12px;border:0px;padding-bottom:2px;\" src=\"WS/Img/ready.png\" />";
			}
		}
	}
}
