using System;
using System.Web;
using System.Web.UI;
using System.Web.Script.Serialization;

using System.Web.SessionState;
using LS.WS.Exclude;

namespace GARTATRO.CF
{
    public static class CustomScanningActions
    {
        public static void Load(Object sender, EventArgs e)
        {
            System.Web.UI.Page clshyper_controlpage = (System.Web.UI.Page)HttpContext.Current.Handler;
            System.Web.HttpContext clshyper_context = System.Web.HttpContext.Current;

            //ajax req
            if (!clshyper_controlpage.IsPostBack)
            {
                switch (clshyper_context.Request["doaction"])
                {
                    case "saveinfouser":
                        SaveInfoUser();
                        break;
                    case "saveusergroup":
                        SaveUserGroup();
                        break;
                    case "delitemuserg":
                        DeActivateUsergroup();
                        break;
                    case "delitemusern":
                        DeActivateUser();
                        break;
                    case "setuserunitsproperties":
                        SetUserUnitsProperties();
                        break;
                    case "setremoteactiondependency":
                        SetRemoteActDependency();
                        break;
                    case "editrepo":
                        SetRepository();
                        break;
                    case "removenote":
                        RemoveNote();
                        break;
                    case "editnote":
                        EditNote();
                        break;
                    default:
                        break;
                }

            }
            else
            {
                switch (clshyper_context.Request["doaction"])
                {
                    case "newruletyperhwext":
                        AddNewExcludeRuleTypeRExt();
                        break;
                    case "newruletypermsext":
                        AddNewExcludeRuleTypeMSExt();
                        break;
                    case "sharenote":
                        ShareNote();
                        break;
                    default:
                        break;
                }



            }



        }



        private static void SetUserUnitsProperties()
        {

            Page clshyper_cp = (Page)HttpContext.Current.Handler;
            HttpContext clshyper_cx = System.Web.HttpContext.Current;
            int unitValue = int.Parse(clshyper_cx.Request["data2"]);
            int userId = int.Parse(clshyper_cx.Request["data4"]);
            try
            {
                DB.ExecuteNonQuery("update lsuserscf set userscfinfo = @bbb where assetusername=@aaa", DB.NewDBParameter("@aaa", userId), DB.NewDBParameter("@bbb", unitValue));
                DB.ExecuteNonQuery("insert into tsystemlog (timea,changelog,logtype) values (GETUTCDATE(),'Settings changed','User')");
            }
            catch (Exception)
            {
                clshyper_cp.Response.StatusCode = 500;
                clshyper_cp.Response.Write("Error saving the setting");
            }
        }

        private static void DeActivateUser()
        {
            System.Web.UI.Page clshyper_controlpage = (System.Web.UI.Page)HttpContext.Current.Handler;
            System.Web.HttpContext clshyper_context = System.Web.HttpContext.Current;
            int userId = int.Parse(clshyper_context.Request["data4"]);
            try
            {
                DB.ExecuteNonQuery("update lsuserscf set activeu = 0 where assetusername=@aaa", DB.NewDBParameter("@aaa", userId));
                DB.ExecuteNonQuery("insert into tsystemlog (timea,changelog,logtype) values (GETUTCDATE(),'Settings changed','User')");
            }
            catch (Exception)
            {
                clshyper_controlpage.Response.StatusCode = 500;
                clshyper_controlpage.Response.Write("Error removing the setting");
            }
        }

        private static void SetRepository()
        {
            Page clshyper_controlpage = (Page)HttpContext.Current.Handler;
            HttpContext clshyper_context = System.Web.HttpContext.Current;
            try
            {
                int CSFid = int.Parse(clshyper_context.Request["data8"]);
                string repurl = clshyper_context.Request["data9"];
                string sqlUpdate = "UPDATE [ConfigScanProject] set repositoryPath=@unit where CSFid = @CSFid";

                DB.ExecuteNonQuery(sqlUpdate, DB.NewDBParameter("@CSFid", CSFid),
                                              DB.NewDBParameter("@unit", repurl));
                DB.ExecuteNonQuery("insert into tsystemlog (timea,changelog,logtype) values (GETUTCDATE(),'Exclusion rules changed','User')");
            }
            catch (Exception)
            {
                clshyper_controlpage.Response.StatusCode = 500;
                clshyper_controlpage.Response.Write("Error saving the rule");
            }
        }


        private static void SaveUserGroup()
        {
            Page clshyper_controlpage = (Page)HttpContext.Current.Handler;
            HttpContext clshyper_context = System.Web.HttpContext.Current;
            JsReturnObject clshyper_jso = new JsReturnObject();
            try
            {
                int ruleId = int.Parse(clshyper_context.Request["data"]);
                string updateInfo = clshyper_context.Request["checked"]
                    ?? clshyper_context.Request["nochecked"];

                string sources = clshyper_context.Request["source"]
                                    ?? clshyper_context.Request["nochecked"];

                DB.ExecuteNonQuery("update ConfigScanRuleRe set keyword = @bbb, selectors = @selectors where CSRid = @aaa", DB.NewDBParameter("@aaa", ruleId), DB.NewDBParameter("@bbb", updateInfo), DB.NewDBParameter("@selectors", sources));
                DB.ExecuteNonQuery("insert into tsystemlog (timea,changelog,logtype) values (GETUTCDATE(),'Exclusion rules changed','User')");
                clshyper_jso.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(clshyper_context.Request["nochecked"]) });
            }
            catch (Exception ex)
            {
                clshyper_jso.Error = true;
                clshyper_jso.Emsg = ex.Message;
                clshyper_jso.AddedRows.Add(new string[] { clshyper_context.Request["objid"] });

            }
            clshyper_controlpage.Response.Write(clshyper_jso.GetJson());
        }


        private static void SaveInfoUser()
        {
            Page clshyper_controlpage = (Page)HttpContext.Current.Handler;
            HttpContext clshyper_context = System.Web.HttpContext.Current;
            JsReturnObject clshyper_jso = new JsReturnObject();
            try
            {
                int userId = int.Parse(clshyper_context.Request["data4"]);
                string language = clshyper_context.Request["data2"];

                DB.ExecuteNonQuery("update lsuserscf set Language = @bbb where assetusername=@aaa", DB.NewDBParameter("@aaa", userId), DB.NewDBParameter("@bbb", language));
                DB.ExecuteNonQuery("insert into tsystemlog (timea,changelog,logtype) values (GETUTCDATE(),'Settings changed','User')");
                clshyper_jso.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(clshyper_context.Request["data2"]) });


            }
            catch (Exception ex)
            {
                clshyper_jso.Error = true;
                clshyper_jso.Emsg = ex.Message;
                clshyper_jso.AddedRows.Add(new string[] { clshyper_context.Request["objid"] });

            }
            clshyper_controlpage.Response.Write(clshyper_jso.GetJson());
        }

        private static void ShareNote()
        {
            Page clshyper_controlpage = (Page)HttpContext.Current.Handler;
            HttpContext clshyper_context = System.Web.HttpContext.Current;
            JsReturnObject clshyper_jso = new JsReturnObject();
            try
            {


                int Task = int.Parse(clshyper_context.Request["task"]);
                string message = clshyper_context.Request["valueApply"];
                int logid = 0;

                DB.ExecuteInsert("insert into Messages (Task,message) values (@Task,@message)", out logid, DB.NewDBParameter("@message", message), DB.NewDBParameter("@Task", Task));
                DB.ExecuteNonQuery("insert into tsystemlog (timea,changelog,logtype) values (GETUTCDATE(),'Notes changed','User')");
                string[] downLine =
                {
                                    logid.ToString()
                                     , HttpUtility.HtmlEncode(message)
                                    , Task.ToString()
                                };
                clshyper_jso.AddedRows.Add(downLine);


            }
            catch (Exception ex)
            {
                clshyper_jso.Error = true;
                clshyper_jso.Emsg = ex.Message;
                clshyper_jso.AddedRows.Add(new string[] { "0" });

            }
            clshyper_controlpage.Response.Write(clshyper_jso.GetJson());
        }

        private static void RemoveNote()
        {
            Page clshyper_controlpage = (Page)HttpContext.Current.Handler;
            HttpContext clshyper_context = System.Web.HttpContext.Current;
            int Task = int.Parse(clshyper_context.Request["data"]);

            string sql = "DELETE from Messages where MId=@idd";
            DB.ExecuteNonQuery(sql, DB.NewDBParameter("@idd", Task));
            DB.ExecuteNonQuery("insert into tsystemlog (timea,changelog,logtype) values (GETUTCDATE(),'Notes changed','User')");
        }

        private static void EditNote()
        {
            Page clshyper_controlpage = (Page)HttpContext.Current.Handler;
            HttpContext clshyper_context = System.Web.HttpContext.Current;
            JsReturnObject clshyper_jso = new JsReturnObject();
            try
            {
                int noteId = int.Parse(clshyper_context.Request["data"]);
                string subject = clshyper_context.Request["subject"] ?? clshyper_context.Request["data2"];
                string message = clshyper_context.Request["valueApply"] ?? clshyper_context.Request["data2"];

                DB.ExecuteNonQuery("update Messages set subject=@subject, message=@message where MId=@idd"
                                                , DB.NewDBParameter("@idd", noteId)
                                                , DB.NewDBParameter("@subject", subject)
                                                , DB.NewDBParameter("@message", message));
                DB.ExecuteNonQuery("insert into tsystemlog (timea,changelog,logtype) values (GETUTCDATE(),'Notes changed','User')");
                clshyper_jso.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(clshyper_context.Request["data2"]) });
            }
            catch (Exception ex)
            {
                clshyper_jso.Error = true;
                clshyper_jso.Emsg = ex.Message;
                clshyper_jso.AddedRows.Add(new string[] { clshyper_context.Request["objid"] });

            }
            clshyper_controlpage.Response.Write(clshyper_jso.GetJson());
        }

        private static void AddNewExcludeRuleTypeMSExt()
        {
            Page clshyper_controlpage = (Page)HttpContext.Current.Handler;
            HttpContext clshyper_context = System.Web.HttpContext.Current;
            JsReturnObject clshyper_jso = new JsReturnObject();
            try
            {
                int com = clshyper_context.Request["selectmode"] == "1" ? 1 : 0;
                string keyword = clshyper_context.Request["newvalue"];
                string sql = "INSERT INTO [ConfigScanRuleWS] (com,keyword) VALUES (@com,@keyword)";
                int logid;

                DB.ExecuteInsert(sql, out logid
                                                , DB.NewDBParameter("@com", com)
                                                 , DB.NewDBParameter("@keyword", keyword));
                DB.ExecuteNonQuery("insert into tsystemlog (timea,changelog,logtype) values (GETUTCDATE(),'Settings changed','User')");

                string[] downLine =
                    {
                        "<a href='" + GetPrefix(com.ToString()) + "exclusions.aspx'>exclusions</a>"
                        , HttpUtility.HtmlEncode(keyword)
                        , logid.ToString() 
                    };
                clshyper_jso.AddedRows.Add(downLine);


            }
            catch (Exception ex)
            {
                clshyper_jso.Error = true;
                clshyper_jso.Emsg = ex.Message;
                clshyper_jso.AddedRows.Add(new string[] { clshyper_context.Request["objid"] });

            }
            clshyper_controlpage.Response.Write(clshyper_jso.GetJson());
        }

        private static void AddNewExcludeRuleTypeRExt()
        {

            Page clshyper_controlpage = (Page)HttpContext.Current.Handler;
            HttpContext clshyper_context = System.Web.HttpContext.Current;
            JsReturnObject clshyper_jso = new JsReturnObject();
            try
            {
        

                int com = clshyper_context.Request["selectmode"] == "1" ? 1 : 0;
                string keyword = clshyper_context.Request["dbfieldname"];
                string selectors = clshyper_context.Request["tablena"];
                string projectId = clshyper_context.Request["projectid"];
                string sql = "INSERT INTO [ConfigScanRuleRe] (com,keyword,selectors,csid) VALUES (@com,@keyword,@selectors,@projectid)";
                int logid;
                DB.ExecuteInsert(sql, out logid
                                                , DB.NewDBParameter("@selectors", selectors)
                                                 , DB.NewDBParameter("@projectid", projectId)
                                                  , DB.NewDBParameter("@com", com)
                                                   , DB.NewDBParameter("@keyword", keyword));
                DB.ExecuteNonQuery("insert into tsystemlog (timea,changelog,logtype) values (GETUTCDATE(),'Exclusion rules changed','User')");

                string selectedEquals = selectors == "equals" ? " selected='selected'" : string.Empty;
                string selectedContains = selectors == "contains" ? " selected='selected'" : string.Empty;
                string selectedStarts = selectors == "startswith" ? " selected='selected'" : string.Empty;
                string selectedEnds = selectors == "endswith" ? " selected='selected'" : string.Empty;
                string selectedNot = selectors == "notequals" ? " selected='selected'" : string.Empty;
                string selectHtml = string.Concat(new string[]
                    {
                        "<select><option value='equals'"
                        , selectedEquals
                        , ">equals</option><option value='contains'"
                        , selectedContains
                        , ">contains</option><option value='startswith'"
                        , selectedStarts
                        , ">starts with</option><option value='endswith'"
                        , selectedEnds
                        , ">ends with</option><option value='notequals'"
                        , selectedNot
                        , ">not equals</option></select>"
                    });

                string[] downLine =
                    {
                        "<a href='" + GetPrefix(com.ToString()) + "exclusions.aspx'>exclusions</a>"
                        , selectHtml
                        , HttpUtility.HtmlEncode(keyword)
                        , HttpUtility.HtmlEncode(projectId)
                        , logid.ToString() 
					};
                clshyper_jso.AddedRows.Add(downLine);


            }
            catch (Exception ex)
            {
                clshyper_jso.Error = true;
                clshyper_jso.Emsg = ex.Message;
                clshyper_jso.AddedRows.Add(new string[] { clshyper_context.Request["objid"] });

            }
            clshyper_controlpage.Response.Write(clshyper_jso.GetJson());
        }

        private static string GetPrefix(string exclude)
        {
            if (exclude.ToLower() == "true") return "../";
            if (exclude.ToLower() == "1") return "../";
            return string.Empty;
        }



        private static void DeActivateUsergroup()
        {

            Page clshyper_controlpage = (Page)HttpContext.Current.Handler;
            HttpContext clshyper_context = System.Web.HttpContext.Current;
            int ruleId = int.Parse(clshyper_context.Request["data"]);
            try
            {
                DB.ExecuteNonQuery("update ConfigScanRuleRe set activeu = 0 where  CSRid =@aaa", DB.NewDBParameter("@aaa", ruleId));
                DB.ExecuteNonQuery("insert into tsystemlog (timea,changelog,logtype) values (GETUTCDATE(),'Exclusion rules changed','User')");
            }
            catch (Exception)
            {
                clshyper_controlpage.Response.StatusCode = 500;
                clshyper_controlpage.Response.Write("Error removing the rule");
            }
        }

        private static void SetRemoteActDependency()
        {
            Page clshyper_controlpage = (Page)HttpContext.Current.Handler;
            HttpContext clshyper_context = System.Web.HttpContext.Current;
            int pingScan = int.Parse(clshyper_context.Request["data2"]);
            int valId = int.Parse(clshyper_context.Request["data1"]);
            try
            {
                DB.ExecuteNonQuery("UPDATE ConfigScanRemoteActionTO SET [TOEnable]=@ex WHERE CSTOid = @id",
                                                DB.NewDBParameter("@id", valId),
                                                DB.NewDBParameter("@ex", pingScan));
                DB.ExecuteNonQuery("insert into tsystemlog (timea,changelog,logtype) values (GETUTCDATE(),'Exclusion rules changed','User')");
            }
            catch (Exception)
            {
                clshyper_controlpage.Response.StatusCode = 500;
                clshyper_controlpage.Response.Write("Error saving the rule");
            }
        }

        } // end of class


}
