/*
 * Connects an Active Query Builder control to the application database and stores the queries it
 * produces as reports. Init picks the syntax and metadata provider from the sqlserverce
 * Application flag set in Global.Application_Start, then loads the given SQL. SaveQuery and
 * ExecuteQuery both go through SaveQueryOption, which caps results at 50000 rows, tests the SQL,
 * writes the query and report rows and returns success. The callers then redirect or emit a
 * query_result script. OnSQLUpdated validates the SQL as it changes and reports any error on a
 * status bar.
 */
using System;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Web;
using System.Web.UI;

using ActiveDatabaseSoftware.ActiveQueryBuilder;
using ActiveDatabaseSoftware.ActiveQueryBuilder.Web.Control;
using ActiveDatabaseSoftware.ActiveQueryBuilder.Web.Server;

namespace LS.WS
{
    public static class QuerybuilderReport
    {
        /// <summary>
        /// Both steps log their exceptions instead of throwing, and RefreshMetadata runs even when
        /// the provider setup or SQL assignment failed.
        /// </summary>
        public static void Init(ref QueryBuilderControl queryBuilderControl, ref string sql)
        {
            QueryBuilder builder = queryBuilderControl.QueryBuilder;
            try {
                //Set the metadata provider
                if ((bool)(HttpContext.Current.Application["sqlserverce"])) {
                    // A true flag selects SQL Server syntax with a SqlClient connection and a
                    // false flag selects SQL Server CE. Both read WEBDBConnectionString, and the
                    // connection is handed to the metadata provider without being opened here.
                    builder.SyntaxProvider = new MSSQLSyntaxProvider();

                    System.Data.SqlClient.SqlConnection connection = new System.Data.SqlClient.SqlConnection();
                    connection.ConnectionString = global::System.Configuration.ConfigurationManager.ConnectionStrings["WEBDBConnectionString"].ConnectionString;
                    MSSQLMetadataProvider metadataProvider = new MSSQLMetadataProvider();
                    metadataProvider.Connection = connection;

                    builder.MetadataProvider = metadataProvider;

                } else {
                    builder.SyntaxProvider = new MSSQLCESyntaxProvider();

                    SqlCeConnection connection = new SqlCeConnection();
                    connection.ConnectionString = global::System.Configuration.ConfigurationManager.ConnectionStrings["WEBDBConnectionString"].ConnectionString;
                    MSSQLCEMetadataProvider metadataProvider = new MSSQLCEMetadataProvider();
                    metadataProvider.Connection = connection;

                    builder.MetadataProvider = metadataProvider;
                }
                queryBuilderControl.QueryBuilder.SQL = sql;

            } catch (Exception ex) {
                Logger.Log.Error("An error occoured while setting the fields:" + ex);
            }
            try {
                //Refresh
                builder.RefreshMetadata();
            } catch (Exception ex) {
                Logger.Log.Error("Please update LsWeb_5 to get the latest information", ex);
            }
        }

        /// <summary>
        /// ok comes from SaveQueryOption, which also fills repname, reptitle, javascript and
        /// currenterror. A redirect to custom_report.aspx with name, title and dbParams happens
        /// only when run is false, the save succeeded and no assetid was sent. The redirect ends
        /// the response, so the query_result script below is registered only when no redirect
        /// occurred.
        /// </summary>
        public static void SaveQuery(ref string currenterror, ref string dbParams, ref string javascript, ref string repname, ref string reptitle, ref bool run, ref QueryBuilderControl queryBuilderControl, Type thetype)
        {
            bool ok = SaveQueryOption(ref queryBuilderControl, ref javascript, ref repname, ref reptitle,
                                  ref run, ref currenterror);
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            string assetid = context.Request["assetid"] ?? string.Empty;
            if (!run) {
                if (ok && assetid == string.Empty) {
                    context.Response.Redirect(General.PathPrefix() + "query/custom_report.aspx?queryname=" + repname + "&queryTitle=" + reptitle + dbParams);
                }
            }

            if (ok) {
                string sDisplayName = User.Current().Displayname;

                // The display name goes through JSONHelper.ToJSON so it is written as a JSON
                // literal, and end_time uses the user's DateFormatTime.
                ScriptManager.RegisterStartupScript(page.Page, thetype, "javascriptstatements", "var query_result = { end_time : \"" + DateTime.Now.ToString(User.Current().DateFormatTime) + "\", displayname : " + JSONHelper.ToJSON(sDisplayName) + " }; document.getElementById(\'resultbox\').value = JSON.stringify(query_result);", false);
            } else {
                ScriptManager.RegisterStartupScript(page.Page, thetype, "javascriptstatements", "var query_result = { end_time : \"\", error : " + JSONHelper.ToJSON(currenterror) + ", displayname : \"" + "\" }; document.getElementById(\'resultbox\').value = JSON.stringify(query_result);", false);
            }
        }

        /// <summary>
        /// run is forced to true before saving, so SaveQueryOption skips its sqlview.aspx redirect
        /// for new queries. On success this method sends the browser to default_views.aspx with the
        /// saved name and dbParams.
        /// </summary>
        public static void ExecuteQuery(ref string dbParams, ref string javascript, ref string repname, ref string reptitle, ref bool run, ref QueryBuilderControl QueryBuilderControl1, ref string currenterror)
        {
            run = true;
            bool saveok = SaveQueryOption(ref QueryBuilderControl1, ref javascript, ref repname, ref reptitle, ref run, ref currenterror);
            if (saveok) {
                HttpContext.Current.Response.Redirect(General.PathPrefix() + "admin/default_views.aspx?queryname=" + repname + dbParams);
            }
        }
        /// <summary>
        /// Returns true when the title check, DB.TestCommand and the database writes all succeed.
        /// Any exception returns false, with the message in currenterror and an error object
        /// started in javascript. An empty queryname creates a new name and inserts both query and
        /// report rows; an existing name updates them.
        /// </summary>
        private static bool SaveQueryOption(ref QueryBuilderControl queryBuilderControl, ref string javascript, ref string repname, ref string reptitle, ref bool run, ref string currenterror)
        {
            bool boolOK = true;
            //Limit the amount of returned rows
            SQLSubQuerySelectExpression limitingSelect = queryBuilderControl.QueryBuilder.ActiveSubQuery.ActiveUnionSubquery.QueryAST;
            MSSQLSubQuerySelectExpressionExtender ext = (MSSQLSubQuerySelectExpressionExtender)limitingSelect.Extender;
            SQLSubQueryTopRows topRows = new SQLSubQueryTopRows(queryBuilderControl.QueryBuilder.SQLContext);

            // A TOP of 50000 is added only when the query has none, so a user-set TOP is kept. The
            // union subquery is then notified so that the SQL read below reflects the change.
            if (ext.Top == null) {
                topRows.Count = queryBuilderControl.QueryBuilder.SQLContext.ParseExpression("50000");

                ext.Top = topRows;
            }
            queryBuilderControl.QueryBuilder.ActiveSubQuery.ActiveUnionSubquery.NotifySQLUpdated();

            repname = HttpContext.Current.Request["queryname"] ?? string.Empty;
            // reptitle comes directly from the request and can be null; only an empty string
            // raises the missing-title error.
            reptitle = HttpContext.Current.Request["queryTitle"];

            string sql = queryBuilderControl.QueryBuilder.SQL;
            try {
                if (reptitle == string.Empty) {
                    throw new Exception("You haven\'t entered a title for this report");
                }

                //Test the query first
                DB.TestCommand(sql);
                string sDisplayName = User.Current().Displayname;
                if (repname != string.Empty) {
                    //Update
                    if (General.IsReport(repname)) {
                        string sSql2 = "UPDATE report SET reptitle = @title, lastrun = GETDATE(), username = @username WHERE report = @name";
                        DB.ExecuteNonQuery(sSql2, DB.NewDBParameter("@name", repname), DB.NewDBParameter("@title", reptitle), DB.NewDBParameter("@username", sDisplayName));

                        javascript = "var query_result = {end_time : \"" + System.DateTime.Now.ToString(User.Current().DateFormat + " HH:mm:ss") + "\"";
                        javascript = javascript + ", displayname : \"" + sDisplayName + "\"";
                        javascript = javascript + ", query_result : \"" + reptitle + "\"";
                        if ((bool)(HttpContext.Current.Application["sqlserverce"])) {
                            //Save query in sql db
                            sSql2 = "delete from query where queryname = @name";
                            DB.ExecuteNonQuery(sSql2, DB.NewDBParameter("@name", repname));
                            sSql2 = "INSERT INTO query (queryname, queryvalue, rptgroup, type) VALUES (@name, @query, @name, \'sql\')";
                            DB.ExecuteNonQuery(sSql2, DB.NewDBParameter("@name", repname), DB.NewDBParameter("@query", sql));
                        } else {
                            //Save query to existing SQL entry
                            sSql2 = "UPDATE query SET queryvalue = @query WHERE queryname = @name";
                            DB.ExecuteNonQuery(sSql2, DB.NewDBParameter("@name", repname), DB.NewDBParameter("@query", sql));
                        }

                    } else {
                        //Save query to existing SQL entry
                        string sSql2 = "UPDATE query SET queryvalue = @query WHERE queryname = @name";
                        DB.ExecuteNonQuery(sSql2, DB.NewDBParameter("@name", repname), DB.NewDBParameter("@query", sql));
                    }
                } else {
                    //New query
                    repname = "LS" + Guid.NewGuid().ToString().Replace("-", string.Empty).Replace("{", string.Empty).Replace("}", string.Empty);
                    string sSql;
                    sSql = "INSERT INTO query (queryname, queryvalue, rptgroup, type) VALUES (@name, @query, @name, \'sql\')";
                    // The query row is written before the report row as separate statements, so a
                    // failure on the report insert leaves the query row in place.
                    DB.ExecuteNonQuery(sSql, DB.NewDBParameter("@name", repname), DB.NewDBParameter("@query", sql));

                    sSql = "INSERT INTO report (report, reptitle, lastrun, username) VALUES (@name, @title, GETDATE(), @username)";
                    DB.ExecuteNonQuery(sSql, DB.NewDBParameter("@name", repname), DB.NewDBParameter("@title", reptitle), DB.NewDBParameter("@username", sDisplayName));

                    javascript = "var query_result = {end_time : \"" + JSONHelper.ToJSON(System.DateTime.Now.ToString(User.Current().DateFormat + " HH:mm:ss")) + "\"";
                    javascript = javascript + ", displayname : \"" + JSONHelper.ToJSON(sDisplayName) + "\"";

                    //Redirect to the sql view
                    if (!run) {
                        HttpContext.Current.Response.Redirect("query/sqlview.aspx?queryname=" + repname);
                    }

                }
            } catch (Exception ex) {
                javascript = "var query_result = {error : " + JSONHelper.ToJSON(ex.Message) + "\"";
                boolOK = false;
                currenterror = ex.Message;
            }
            return boolOK;
        }
        /// <summary>
        /// An exception from TestCommand sets the status bar message, and an empty SQL string then
        /// overrides it with the empty field list warning. A successful test leaves the status bar
        /// unchanged, and whitespace-only SQL is neither tested nor reported.
        /// </summary>
        public static void OnSQLUpdated(object sender, EventArgs e, ref StatusBar statbar)
        {
            QueryBuilder builder = (ActiveDatabaseSoftware.ActiveQueryBuilder.QueryBuilder)sender;

            //Validate the statement
            try {
                if (builder.SQL.Trim() != string.Empty) {
                    DB.TestCommand(builder.Query.SQL);
                }
            } catch (Exception ex) {
                statbar.Message = ex.Message;
            }
            if (builder.SQL == string.Empty) {
                statbar.Message = "You will not be able to save the query with an empty field list";
            }
        }
    }
}
