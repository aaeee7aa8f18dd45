/*
 * Handles report totals in two modes. With "totalname", it resets that report's total and then
 * either clears Total and Modified in Page_Report0 or calls Report_UpdateTotal_hos, depending on
 * the application's "UseQueue" flag. Without it, it writes a JSON status for "idtotal" and ends
 * the response.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;
using LS.WS.Exclude;

namespace LS.WS
{
    public static class TotalReport
    {
        public static void Load(object sender, EventArgs e)
        {
            HttpContext context = HttpContext.Current;
            if (context.Request["totalname"] != null)
            {
                DB.ExecuteNonQuery("Page_ResetTotal", DB.NewDBParameter("@reportid", context.Request["totalname"]));
                // Unboxing a missing "UseQueue" entry to bool throws. Only this branch filters the
                // id through the regex; the other two calls receive it unchanged.
                if ((bool)HttpContext.Current.Application["UseQueue"])
                    DB.ExecuteNonQuery("UPDATE Page_Report0 SET Total=NULL,Modified=NULL WHERE id=@reportid", DB.NewDBParameter("@reportid", Regex.Replace(context.Request["totalname"], @"[^'@._a-zA-Z0-9\-]", string.Empty)));
                else
                    DB.ExecuteNonQuery("Report_UpdateTotal_hos", DB.NewDBParameter("@reportid", context.Request["totalname"]));
            }
            else
            {
                context.Response.Clear();
                context.Response.ContentType = "application/json";

                // The status stays -1 when "idtotal" is absent or when DB.GetReportTotal throws;
                // strval is not used.
                MyJsonStatus totalStatus = new MyJsonStatus() { Status = -1 };

                string strval = string.Empty;
                if (context.Request["idtotal"] != null)
                {
                    try
                    {
                        totalStatus.Status = DB.GetReportTotal(context.Request["idtotal"], out strval);
                    }
                    catch { }
                }
                context.Response.Write(JSONHelper.ToJSON(totalStatus));
                // Ending the response stops the rest of the page from producing output after the
                // JSON.
                context.Response.End();
            }
        }
    }
}
