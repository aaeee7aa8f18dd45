/*
 * Handles widget requests by their reportwidgetAction value; only exportlist is recognised and
 * other values do nothing. exportlist reads up to ten report results whose report owner equals the
 * posted rlselectreport value, oldest added first, adds the total for each and writes the list as
 * JSON.
 */
namespace LS.Widgets {
    using System.Data;
    using System.Web;
    using LS.WS.Exclude;

    public static class WidgetActions {
        public static void Load() {

            HttpContext context = HttpContext.Current;

            if (context.Request["reportwidgetAction"] != null) {
                switch (context.Request["reportwidgetAction"]) {
                    case "exportlist":
                        exportlist();
                        break;
                }

            }
        }

        private static void exportlist() {
            HttpContext context = HttpContext.Current;

            var jsret = new JsReturnObject();
            var reportid = context.Request["rlselectreport"];
            string sql;
            
                sql = @"SELECT top 10 ADDEDAT, report.REPORTID,reportname,reportowner,DATEADDED FROM TBLREPORTRESULT reportresult
INNER JOIN TBLREPORTING report on reportresult.REPORTID=report.REPORTID
WHERE REPORTOWNER=@reportowner
ORDER BY added ASC";
            

            var resultdt = DB.ExecuteDataset(sql, DB.NewDBParameter("@reportowner", reportid));
            string error;
            int total;
            string resultreportid;
            foreach (DataRow n in resultdt.Rows) {
                resultreportid = n["REPORTID"].ToString();
                // One total is fetched per listed report, so a request makes up to ten extra
                // calls.
                total = DB.GetReportTotal(resultreportid, out error);

                // Each row is sent as five strings in a fixed order: report ID, total, name,
                // DATEADDED, ADDEDAT.
                jsret.AddedRows.Add(new [] {resultreportid, total.ToString(), n["reportname"].ToString(), n["DATEADDED"].ToString(), n["ADDEDAT"].ToString()});
            }
            resultdt = null;
            context.Response.Write(jsret.GetJson());
        }
    }
}
