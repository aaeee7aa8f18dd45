/*
 * Serves dashboard AJAX requests chosen by the "doaction" request value. Load first runs an exact,
 * case-sensitive switch that may fill the caller's results table from CSFHSummary or the
 * CSFGetHost2Data procedure. It then runs a lower-cased switch that, by IsPostBack, dispatches to
 * handlers that edit DashPages, TabPagesDash, dddash, ConfigScanProject and ConfigScanRuleRVal
 * rows or read sorted rule data. Both switches see the same value, so a postback with "getH1D"
 * loads CSFHSummary into results and also runs AddRuleValues. Handlers fetch the current Page and
 * HttpContext themselves and write any reply straight to the response, as JsReturnObject JSON,
 * list JSON or plain HTML text.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.Script.Serialization;
using System.Collections.Generic;
using LS.WS.Exclude;

namespace GARTATRO.CF
{
    public static class Dashboardactions
    {
        /// <summary>
        /// results is replaced only for getH1D and getH2D; for any other doaction the caller's
        /// table is left as passed. A non-numeric data1 on getH2D throws before the second switch
        /// runs.
        /// </summary>
        public static void Load(ref DataTable results)
        {

            System.Web.UI.Page page = (System.Web.UI.Page)HttpContext.Current.Handler;
            HttpContext context = System.Web.HttpContext.Current;
            switch (context.Request["doaction"])
            {
                case "getH1D":
                    results = DB.ExecuteDataset("Select * from [CSFHSummary]");
                    break;
                case "getH2D":
                    results = DB.ExecuteDataset("exec [CSFGetHost2Data] @id ", DB.NewDBParameter("@id", int.Parse(context.Request["data1"])));
                    break;
                default:
                    break;
            }

            //ajax req
            if (!page.IsPostBack)
            {

                // The null-conditional ToLower turns a missing doaction into null, which matches
                // no case. Matching here ignores letter case, unlike the switch above.
                switch (context.Request["doaction"]?.ToLower())
                {
                    case "getwsexceptionsrules":
                        GetWsExceptionsRules();
                        break;
                    case "getrulevalues":
                        GetRuleValues();
                        break;
                    case "skipboot":
                        SetSkipBoot();
                        break;
                    case "saveitemdash":
                        SaveItemDash();
                        break;
                    case "delitemdash":
                        DelItemDash();
                        break;
                    case "deltabdash":
                        DelTabItemDash();
                        break;
                    // This action name routes to DelItemReportPage, which deactivates a dddash
                    // row.
                    case "saveitemdashpos4":
                        DelItemReportPage();
                        break;
                    default:
                        break;

                }



            }
            else
            {
                switch (context.Request["doaction"]?.ToLower())
                {
                    case "geth1d":
                        AddRuleValues();
                        break;
                    case "newitemdash":
                        NewItemDash();
                        break;
                    default:
                        break;
                }

            }
        }




        /// <summary>
        /// Pages with DPid 7 or lower are protected. data1=8 deletes that DashPages row and then
        /// its TabPagesDash rows, while data1=7 throws, and nothing in this class catches that
        /// exception. The two deletes are separate calls, so if the second fails the page row is
        /// already gone.
        /// </summary>
        private static void DelItemDash()
        {
            System.Web.UI.Page page = (System.Web.UI.Page)HttpContext.Current.Handler;
            HttpContext context = System.Web.HttpContext.Current;
            int id = int.Parse(context.Request["data1"]);
            if (id > 7)
            {
                string sql = "DELETE from [DashPages] where DPid=@id";
                DB.ExecuteNonQuery(sql, DB.NewDBParameter("@id", id));
                DB.ExecuteNonQuery("DELETE from [TabPagesDash] where DPid=@id", DB.NewDBParameter("@id", id));
            }
            else
            {
                throw new Exception("This page cannot be deleted");
            }
        }

        /// <summary>
        /// Updates DPName and pageUrl of the DashPages row with DPid data1. namepage and urlpage
        /// each fall back to data2, so sending only data1 and data2 gives the page the same name
        /// and URL. The reply echoes data2 encoded.
        /// </summary>
        private static void SaveItemDash()
        {
            System.Web.UI.Page page = (System.Web.UI.Page)HttpContext.Current.Handler;
            HttpContext context = System.Web.HttpContext.Current;
            JsReturnObject returnValue = new JsReturnObject();
            try
            {

                int pageId = int.Parse(context.Request["data1"]);
                string pageUrl = context.Request["urlpage"] ?? context.Request["data2"];
                string pageName = context.Request["namepage"] ?? context.Request["data2"];

                DB.ExecuteNonQuery("update DashPages set DPName=@name, pageUrl=@url where DPid=@id", DB.NewDBParameter("@id", pageId), DB.NewDBParameter("@name", pageName), DB.NewDBParameter("@url", pageUrl));



                string[] downLine =
                    {        
                        
                        HttpUtility.HtmlEncode(context.Request["data2"])
                        
                    };
                returnValue.AddedRows.Add(downLine);


            }
            catch (Exception ex)
            {
                returnValue.Error = true;
                returnValue.Emsg = ex.Message;
                returnValue.AddedRows.Add(new string[] { context.Request["objid"] });
            }


            page.Response.Write(returnValue.GetJson());
        }

        private static void NewItemDash()
        {
            System.Web.UI.Page page = (System.Web.UI.Page)HttpContext.Current.Handler;
            HttpContext context = System.Web.HttpContext.Current;
            JsReturnObject returnValue = new JsReturnObject();
            try
            {


                string pageName = context.Request["data1"];
                string pageUrl = context.Request["data2"];
                // Places the new page after the highest DPPosition: a maximum of 9 gives 10. Any
                // result that is not a boxed int, such as a null maximum on an empty table, counts
                // as 0, so the first page gets 1.
                int position = DB.ExecuteScalar("select max(DPPosition) from [DashPages]") as int? ?? 0;
                position++;

                DB.ExecuteNonQuery("insert into [DashPages] (DPName,pageUrl,DPPosition) values (@name,@url,@id)",
                    DB.NewDBParameter("@name", pageName),
                    DB.NewDBParameter("@url", pageUrl),
                    DB.NewDBParameter("@id", position));



                // The edit link carries the position rather than a database id, and both the open
                // link and the URL cell use the HTML-encoded URL.
                string[] downLine =
                    {        
                        "<a href='" + General.PathPrefix() + "dashboard/" + HttpUtility.HtmlEncode(pageUrl) + "'>open</a>"
                        , position.ToString()
                        , HttpUtility.HtmlEncode(pageName)
                        , HttpUtility.HtmlEncode(pageUrl)
                        , "<a class='edit' href='" + General.PathPrefix() + "dashboard.aspx?edit=" + position + "'><img src='" + General.PathPrefix() + "images/edit.png' /></a>"
                    };
                returnValue.AddedRows.Add(downLine);


            }
            catch (Exception ex)
            {
                returnValue.Error = true;
                returnValue.Emsg = ex.Message;
                returnValue.AddedRows.Add(new string[] { context.Request["objid"] });
            }


            page.Response.Write(returnValue.GetJson());
        }

        /// <summary>
        /// data must be four characters, a number, an underscore and a number: "xxxx12_3" gives
        /// projectId 12 and operatorId 3. For each string in the JSON array "values", it inserts a
        /// ConfigScanRuleRVal row with csrid set to that string, rval to projectId and roperator to
        /// operatorId, then replies with [newId, keyword] pairs. With no try block, a failure stops
        /// the loop and leaves the rows already inserted.
        /// </summary>
        private static void AddRuleValues()
        {
            System.Web.UI.Page page = (System.Web.UI.Page)HttpContext.Current.Handler;
            HttpContext context = System.Web.HttpContext.Current;
            string ruleValStr = context.Request["data"];
            int projectId;
            int operatorId;
            JavaScriptSerializer serializer;
            Array values;
            List<string[]> rows;
            int newId;
            string keyword;

            projectId = int.Parse(ruleValStr.Split('_')[0].Remove(0, 4));
            operatorId = int.Parse(ruleValStr.Split('_')[1]);
            serializer = new JavaScriptSerializer();
            values = (Array)serializer.Deserialize(context.Request["values"], Type.GetType("System.String[]"));
            rows = new List<string[]>();
            foreach (string val in values)
            {
                DB.ExecuteInsert("INSERT INTO [ConfigScanRuleRVal] (csrid,rval,roperator) VALUES (@exceptionId,@ruleValue,@projectid)", out newId,
                    DB.NewDBParameter("@exceptionId", val),
                    DB.NewDBParameter("@ruleValue", projectId),
                    DB.NewDBParameter("@projectid", operatorId));
                // Rows[0] throws when no ConfigScanRuleRe row has that CSRid, after that value's
                // insert has already run.
                keyword = DB.ExecuteDataset("select keyword from [ConfigScanRuleRe] where CSRid=@exceptionId",
                    DB.NewDBParameter("@exceptionId", val)).Rows[0]["keyword"].ToString();
                rows.Add(new string[] { newId.ToString(), keyword });
            }
            page.Response.Write(JSONHelper.ToJSON(rows));
        }

        /// <summary>
        /// Sets active 0 on the dddash row whose dashitemid is data1; no reply is written.
        /// </summary>
        private static void DelItemReportPage()
        {
            System.Web.UI.Page page = (System.Web.UI.Page)HttpContext.Current.Handler;
            HttpContext context = System.Web.HttpContext.Current;
            int dp = int.Parse(context.Request["data1"]);

            DB.ExecuteNonQuery("update [dddash] set active=0 where dashitemid=@id",
                DB.NewDBParameter("@id", dp));
        }

        /// <summary>
        /// Removes a single tab by its TPDid from tabid, separately from the page-and-tabs removal
        /// in DelItemDash.
        /// </summary>
        private static void DelTabItemDash()
        {
            System.Web.UI.Page page = (System.Web.UI.Page)HttpContext.Current.Handler;
            HttpContext context = System.Web.HttpContext.Current;
            int id = int.Parse(context.Request["tabid"]);
            string sql = "DELETE from [TabPagesDash] where TPDid=@id";
            DB.ExecuteNonQuery(sql, DB.NewDBParameter("@id", id));
        }

        /// <summary>
        /// bool.Parse accepts only "true" or "false" in any letter case, so a data2 of "1" throws.
        /// The result is stored as SkipBoot of the ConfigScanProject row with CSFid data1.
        /// </summary>
        private static void SetSkipBoot()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = System.Web.HttpContext.Current;
            int CSFid = int.Parse(context.Request["data1"]);
            bool val = bool.Parse(context.Request["data2"]);
            string sqlUpdate = "UPDATE [ConfigScanProject] set [SkipBoot] = @unit where [CSFid] = @CSFid";

            DB.ExecuteNonQuery(sqlUpdate, DB.NewDBParameter("@CSFid", CSFid),
                                          DB.NewDBParameter("@unit", val));
        }

        /// <summary>
        /// Each posted form value is parsed as an integer, echoed as "n : value&lt;br&gt;" and
        /// inserted as a csrid, with rval counting from 1 in form order. Fields a=5 and b=9 give
        /// rows (5,1) and (9,2). data1 must still split as in AddRuleValues, or the method throws
        /// before the loop; a non-numeric form value throws midway and keeps the earlier rows.
        /// </summary>
        private static void GetRuleValues()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = System.Web.HttpContext.Current;
            int i = 1;
            int myValue;
            string ruleValStr = context.Request["data1"];

            int projectId = int.Parse(ruleValStr.Split('_')[0].Remove(0, 4));
            int operatorId = int.Parse(ruleValStr.Split('_')[1]);
            foreach (string key in context.Request.Form)
            {
                myValue = int.Parse(context.Request.Form.GetValues(key)[0]);
                page.Response.Write(i + " : " + myValue + "<br>");

                DB.ExecuteNonQuery("INSERT INTO [ConfigScanRuleRVal] (csrid,rval) VALUES (@exceptionId,@ruleValue)",
                                            DB.NewDBParameter("@exceptionId", myValue),
                                             DB.NewDBParameter("@ruleValue", i++));

            }

        }

        /// <summary>
        /// Only the part of data1 before the first underscore is parsed, with no prefix removed, so
        /// "15_2" passes 15 to SortCSRWS. Each result row becomes one reply row whose cells are the
        /// HTML-encoded string forms of its values.
        /// </summary>
        private static void GetWsExceptionsRules()
        {

            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = System.Web.HttpContext.Current;

            JsReturnObject returnValue = new JsReturnObject();
            try
            {
                string ruleValStr = context.Request["data1"];
                int projectId;
                projectId = int.Parse(ruleValStr.Split('_')[0]);

                DataTable dd = DB.ExecuteDataset("exec SortCSRWS @exceptionId",
                        DB.NewDBParameter("@exceptionId", projectId));
                foreach (DataRow dr in dd.Rows)
                {
                    returnValue.AddedRows.Add(Array.ConvertAll(dr.ItemArray, v => HttpUtility.HtmlEncode(v.ToString())));
                }
            }
            catch (Exception ex)
            {
                returnValue.Error = true;
                returnValue.Emsg = ex.Message;
            }
            page.Response.Write(returnValue.GetJson());
        }


    }



}
