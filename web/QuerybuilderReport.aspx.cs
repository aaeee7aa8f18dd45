/*
 * Sets up the query builder control on the first request. Its SQL comes either from the query
 * table, looked up by the queryname value, or starts empty. On every request, SQL changes are
 * hooked to the status bar. The Save and Execute buttons pass the page's fields by ref to helpers,
 * which fill the error, parameters, script, report name and run flag.
 */
using System;
using System.Web.UI.WebControls;
using ActiveDatabaseSoftware.ActiveQueryBuilder.Web.Control;
using ActiveDatabaseSoftware.ActiveQueryBuilder.Web.Server;

namespace LS.Pages
{
    /// <summary>
    /// The query builder: opens a saved query (queryname) or a new one, checks its SQL as it changes,
    /// saves it and runs it.
    /// </summary>
    public class QuerybuilderReport : System.Web.UI.Page
    {
        /// <summary>
        /// sql starts empty, so a request without queryname hands Init an empty query.
        /// </summary>
        protected string sql = string.Empty, currenterror = string.Empty, dbParams = string.Empty, javascript = string.Empty, repname = string.Empty, reptitle;
        protected bool run;
        protected QueryBuilderControl QueryBuilderControl1;
        protected StatusBar StatusBar1;
        protected Button save, execute;

        protected void Page_Load(object sender, EventArgs e)
        {
            reptitle = Request["queryTitle"];
            // This is attached before the postback check because event handlers are not kept
            // between requests. Each postback must hook the control's SQL updates again.
            QueryBuilderControl1.QueryBuilder.SQLUpdated += (s, a) => LS.WS.QuerybuilderReport.OnSQLUpdated(s, a, ref StatusBar1);
            if (IsPostBack) return;
            // The name goes in as a parameter, not pasted into the SQL. Convert.ToString turns a
            // null or DBNull result into an empty string, so a missing query also gives Init empty
            // SQL.
            if (Request["queryname"] != null)
                sql = Convert.ToString(DB.ExecuteScalar("SELECT queryvalue FROM query WHERE queryname = @name", DB.NewDBParameter("@name", Request["queryname"])));
            LS.WS.QuerybuilderReport.Init(ref QueryBuilderControl1, ref sql);
        }

        protected void Save_Click(object sender, EventArgs e)
        {
            LS.WS.QuerybuilderReport.SaveQuery(ref currenterror, ref dbParams, ref javascript, ref repname, ref reptitle, ref run, ref QueryBuilderControl1, GetType());
        }

        protected void Execute_Click(object sender, EventArgs e)
        {
            LS.WS.QuerybuilderReport.ExecuteQuery(ref dbParams, ref javascript, ref repname, ref reptitle, ref run, ref QueryBuilderControl1, ref currenterror);
        }
    }
}
