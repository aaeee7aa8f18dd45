/*
 * Handles AJAX requests routed by the "doaction" request value. It updates user, scan-rule,
 * repository and note records through DB, and records each change as a row in tsystemlog. Load
 * picks one of two handler sets by IsPostBack: plain requests reach user settings, deactivation,
 * repository and note edits, while postbacks reach rule creation and note sharing. Every handler
 * fetches the current Page and HttpContext itself, parses its inputs from request fields such as
 * data2 or data4, and writes any reply straight to the response. Some reply with JsReturnObject
 * JSON that echoes HTML-encoded values; most others write nothing on success and a 500 status with
 * plain text on failure.
 */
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
        /// <summary>
        /// The doaction value is matched exactly and case-sensitively, so a value such as
        /// "SaveInfoUser" or a missing value falls to default and nothing runs. sender and e are
        /// not read.
        /// </summary>
        public static void Load(Object sender, EventArgs e)
        {
            // The cast throws InvalidCastException when the current handler is not a Page, so Load
            // works only inside a WebForms page request.
            System.Web.UI.Page page = (System.Web.UI.Page)HttpContext.Current.Handler;
            System.Web.HttpContext context = System.Web.HttpContext.Current;

            //ajax req
            if (!page.IsPostBack)
            {
                // Requests that are not postbacks reach the update and deactivate handlers. A
                // doaction meant for the other branch, such as "sharenote", is ignored here.
                switch (context.Request["doaction"])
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
                // Postbacks reach only the rule-creation and note-sharing handlers, whose replies
                // carry the new database id.
                switch (context.Request["doaction"])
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



        /// <summary>
        /// Stores data2 as the userscfinfo of the lsuserscf row whose assetusername equals data4.
        /// For data2=3 and data4=12, the row with assetusername 12 gets userscfinfo 3.
        /// </summary>
        private static void SetUserUnitsProperties()
        {

            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = System.Web.HttpContext.Current;
            // Both parses sit before the try, so a missing or non-numeric data2 or data4 throws
            // out of the handler instead of producing the 500 reply below.
            int unitValue = int.Parse(context.Request["data2"]);
            int userId = int.Parse(context.Request["data4"]);
            try
            {
                DB.ExecuteNonQuery("update lsuserscf set userscfinfo = @bbb where assetusername=@aaa", DB.NewDBParameter("@aaa", userId), DB.NewDBParameter("@bbb", unitValue));
                // The log insert follows the update, so a failed update leaves no "Settings
                // changed" entry.
                DB.ExecuteNonQuery("insert into tsystemlog (timea,changelog,logtype) values (GETUTCDATE(),'Settings changed','User')");
            }
            catch (Exception)
            {
                // Success writes no body from here; the client learns of failure only through this
                // status and message.
                page.Response.StatusCode = 500;
                page.Response.Write("Error saving the setting");
            }
        }

        /// <summary>
        /// Deactivates instead of deleting: the lsuserscf row for assetusername data4 stays but
        /// gets activeu 0. As in SetUserUnitsProperties, a bad data4 throws before the try.
        /// </summary>
        private static void DeActivateUser()
        {
            System.Web.UI.Page page = (System.Web.UI.Page)HttpContext.Current.Handler;
            System.Web.HttpContext context = System.Web.HttpContext.Current;
            int userId = int.Parse(context.Request["data4"]);
            try
            {
                DB.ExecuteNonQuery("update lsuserscf set activeu = 0 where assetusername=@aaa", DB.NewDBParameter("@aaa", userId));
                DB.ExecuteNonQuery("insert into tsystemlog (timea,changelog,logtype) values (GETUTCDATE(),'Settings changed','User')");
            }
            catch (Exception)
            {
                page.Response.StatusCode = 500;
                page.Response.Write("Error removing the setting");
            }
        }

        /// <summary>
        /// Stores data9 as the repositoryPath of the ConfigScanProject row with CSFid data8.
        /// Parsing sits inside the try, so a non-numeric data8 yields the 500 reply.
        /// </summary>
        private static void SetRepository()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = System.Web.HttpContext.Current;
            try
            {
                int CSFid = int.Parse(context.Request["data8"]);
                string repurl = context.Request["data9"];
                string sqlUpdate = "UPDATE [ConfigScanProject] set repositoryPath=@unit where CSFid = @CSFid";

                DB.ExecuteNonQuery(sqlUpdate, DB.NewDBParameter("@CSFid", CSFid),
                                              DB.NewDBParameter("@unit", repurl));
                DB.ExecuteNonQuery("insert into tsystemlog (timea,changelog,logtype) values (GETUTCDATE(),'Exclusion rules changed','User')");
            }
            catch (Exception)
            {
                page.Response.StatusCode = 500;
                page.Response.Write("Error saving the rule");
            }
        }


        /// <summary>
        /// Edits the ConfigScanRuleRe row with CSRid data. keyword comes from "checked", falling
        /// back to "nochecked"; selectors comes from "source", with the same "nochecked" fallback.
        /// With checked="abc", source absent and nochecked="x", keyword becomes "abc", selectors
        /// becomes "x", and the reply echoes "x".
        /// </summary>
        private static void SaveUserGroup()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = System.Web.HttpContext.Current;
            JsReturnObject returnValue = new JsReturnObject();
            try
            {
                int ruleId = int.Parse(context.Request["data"]);
                string updateInfo = context.Request["checked"]
                    ?? context.Request["nochecked"];

                string sources = context.Request["source"]
                                    ?? context.Request["nochecked"];

                DB.ExecuteNonQuery("update ConfigScanRuleRe set keyword = @bbb, selectors = @selectors where CSRid = @aaa", DB.NewDBParameter("@aaa", ruleId), DB.NewDBParameter("@bbb", updateInfo), DB.NewDBParameter("@selectors", sources));
                DB.ExecuteNonQuery("insert into tsystemlog (timea,changelog,logtype) values (GETUTCDATE(),'Exclusion rules changed','User')");
                // The success row carries the HTML-encoded "nochecked" value, not the stored
                // keyword, so the client shows whatever it sent in that field.
                returnValue.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(context.Request["nochecked"]) });
            }
            catch (Exception ex)
            {
                returnValue.Error = true;
                returnValue.Emsg = ex.Message;
                // On failure the row holds the request's objid as sent, alongside the Error flag
                // and the exception message.
                returnValue.AddedRows.Add(new string[] { context.Request["objid"] });

            }
            // Written after the try/catch so both outcomes produce exactly one JSON body.
            page.Response.Write(returnValue.GetJson());
        }


        /// <summary>
        /// Sets the Language column of the lsuserscf row with assetusername data4 to data2 and
        /// echoes data2 HTML-encoded. Here a non-numeric data4 is caught and reported in the JSON.
        /// </summary>
        private static void SaveInfoUser()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = System.Web.HttpContext.Current;
            JsReturnObject returnValue = new JsReturnObject();
            try
            {
                int userId = int.Parse(context.Request["data4"]);
                string language = context.Request["data2"];

                DB.ExecuteNonQuery("update lsuserscf set Language = @bbb where assetusername=@aaa", DB.NewDBParameter("@aaa", userId), DB.NewDBParameter("@bbb", language));
                DB.ExecuteNonQuery("insert into tsystemlog (timea,changelog,logtype) values (GETUTCDATE(),'Settings changed','User')");
                returnValue.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(context.Request["data2"]) });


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
        /// Adds a Messages row for the task in "task" with text from "valueApply"; ExecuteInsert
        /// hands back the new id through newId.
        /// </summary>
        private static void ShareNote()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = System.Web.HttpContext.Current;
            JsReturnObject returnValue = new JsReturnObject();
            try
            {


                int Task = int.Parse(context.Request["task"]);
                string message = context.Request["valueApply"];
                int newId = 0;

                DB.ExecuteInsert("insert into Messages (Task,message) values (@Task,@message)", out newId, DB.NewDBParameter("@message", message), DB.NewDBParameter("@Task", Task));
                DB.ExecuteNonQuery("insert into tsystemlog (timea,changelog,logtype) values (GETUTCDATE(),'Notes changed','User')");
                // Row order is id, encoded text, task. For task 4, text "a<b" and new id 31, the
                // client gets ["31","a&lt;b","4"].
                string[] downLine =
                {
                                    newId.ToString()
                                     , HttpUtility.HtmlEncode(message)
                                    , Task.ToString()
                                };
                returnValue.AddedRows.Add(downLine);


            }
            catch (Exception ex)
            {
                returnValue.Error = true;
                returnValue.Emsg = ex.Message;
                // Failure returns a single "0" rather than objid, so the client sees id 0 for a
                // note that was not saved.
                returnValue.AddedRows.Add(new string[] { "0" });

            }
            page.Response.Write(returnValue.GetJson());
        }

        /// <summary>
        /// Deletes the Messages row whose MId is data. With no try block, a bad data value or a
        /// database error throws to the caller, and success writes no reply.
        /// </summary>
        private static void RemoveNote()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = System.Web.HttpContext.Current;
            int noteId = int.Parse(context.Request["data"]);

            string sql = "DELETE from Messages where MId=@idd";
            DB.ExecuteNonQuery(sql, DB.NewDBParameter("@idd", noteId));
            DB.ExecuteNonQuery("insert into tsystemlog (timea,changelog,logtype) values (GETUTCDATE(),'Notes changed','User')");
        }

        /// <summary>
        /// Updates subject and message of the Messages row with MId data. Each falls back to data2
        /// when its own field is absent, so a request carrying only data and data2 sets both
        /// columns to data2.
        /// </summary>
        private static void EditNote()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = System.Web.HttpContext.Current;
            JsReturnObject returnValue = new JsReturnObject();
            try
            {
                int noteId = int.Parse(context.Request["data"]);
                string subject = context.Request["subject"] ?? context.Request["data2"];
                string message = context.Request["valueApply"] ?? context.Request["data2"];

                DB.ExecuteNonQuery("update Messages set subject=@subject, message=@message where MId=@idd"
                                                , DB.NewDBParameter("@idd", noteId)
                                                , DB.NewDBParameter("@subject", subject)
                                                , DB.NewDBParameter("@message", message));
                DB.ExecuteNonQuery("insert into tsystemlog (timea,changelog,logtype) values (GETUTCDATE(),'Notes changed','User')");
                // Echoes data2 regardless of which fields were stored.
                returnValue.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(context.Request["data2"]) });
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
        /// Adds a ConfigScanRuleWS row. com is 1 only when selectmode is exactly "1"; any other or
        /// missing value gives 0.
        /// </summary>
        private static void AddNewExcludeRuleTypeMSExt()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = System.Web.HttpContext.Current;
            JsReturnObject returnValue = new JsReturnObject();
            try
            {
                int com = context.Request["selectmode"] == "1" ? 1 : 0;
                string keyword = context.Request["newvalue"];
                string sql = "INSERT INTO [ConfigScanRuleWS] (com,keyword) VALUES (@com,@keyword)";
                int newId;

                DB.ExecuteInsert(sql, out newId
                                                , DB.NewDBParameter("@com", com)
                                                 , DB.NewDBParameter("@keyword", keyword));
                DB.ExecuteNonQuery("insert into tsystemlog (timea,changelog,logtype) values (GETUTCDATE(),'Settings changed','User')");

                // The reply row holds a link to exclusions.aspx, the encoded keyword and the new
                // id. With selectmode "1", GetPrefix gives "../" and the link is
                // ../exclusions.aspx; with com 0 it is exclusions.aspx.
                string[] downLine =
                    {
                        "<a href='" + GetPrefix(com.ToString()) + "exclusions.aspx'>exclusions</a>"
                        , HttpUtility.HtmlEncode(keyword)
                        , newId.ToString() 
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
        /// Adds a ConfigScanRuleRe row with keyword from dbfieldname, selectors from tablena and
        /// csid from projectid (passed as the raw string). com is chosen as in
        /// AddNewExcludeRuleTypeMSExt.
        /// </summary>
        private static void AddNewExcludeRuleTypeRExt()
        {

            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = System.Web.HttpContext.Current;
            JsReturnObject returnValue = new JsReturnObject();
            try
            {
        

                int com = context.Request["selectmode"] == "1" ? 1 : 0;
                string keyword = context.Request["dbfieldname"];
                string selectors = context.Request["tablena"];
                string projectId = context.Request["projectid"];
                string sql = "INSERT INTO [ConfigScanRuleRe] (com,keyword,selectors,csid) VALUES (@com,@keyword,@selectors,@projectid)";
                int newId;
                DB.ExecuteInsert(sql, out newId
                                                , DB.NewDBParameter("@selectors", selectors)
                                                 , DB.NewDBParameter("@projectid", projectId)
                                                  , DB.NewDBParameter("@com", com)
                                                   , DB.NewDBParameter("@keyword", keyword));
                DB.ExecuteNonQuery("insert into tsystemlog (timea,changelog,logtype) values (GETUTCDATE(),'Exclusion rules changed','User')");

                // At most one flag is set, by exact match of selectors. tablena "contains" marks
                // only the contains option, while an unknown or missing value marks none, so the
                // browser shows the first option.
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

                // The reply row has five cells: exclusions link, operator dropdown, encoded
                // keyword, encoded project id and new id.
                string[] downLine =
                    {
                        "<a href='" + GetPrefix(com.ToString()) + "exclusions.aspx'>exclusions</a>"
                        , selectHtml
                        , HttpUtility.HtmlEncode(keyword)
                        , HttpUtility.HtmlEncode(projectId)
                        , newId.ToString() 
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
        /// Maps "true" or "1", in any letter case, to "../" and anything else to an empty string.
        /// Callers pass com.ToString(), so 1 gives "../" and 0 gives "".
        /// </summary>
        private static string GetPrefix(string exclude)
        {
            if (exclude.ToLower() == "true") return "../";
            if (exclude.ToLower() == "1") return "../";
            return string.Empty;
        }



        /// <summary>
        /// Sets activeu 0 on the ConfigScanRuleRe row with CSRid data, the same table SaveUserGroup
        /// edits. data is parsed before the try, so a bad value throws instead of returning 500.
        /// </summary>
        private static void DeActivateUsergroup()
        {

            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = System.Web.HttpContext.Current;
            int ruleId = int.Parse(context.Request["data"]);
            try
            {
                DB.ExecuteNonQuery("update ConfigScanRuleRe set activeu = 0 where  CSRid =@aaa", DB.NewDBParameter("@aaa", ruleId));
                DB.ExecuteNonQuery("insert into tsystemlog (timea,changelog,logtype) values (GETUTCDATE(),'Exclusion rules changed','User')");
            }
            catch (Exception)
            {
                page.Response.StatusCode = 500;
                page.Response.Write("Error removing the rule");
            }
        }

        /// <summary>
        /// Writes data2 into TOEnable of the ConfigScanRemoteActionTO row with CSTOid data1. Both
        /// values must parse as integers before the try is reached.
        /// </summary>
        private static void SetRemoteActDependency()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = System.Web.HttpContext.Current;
            int pingScan = int.Parse(context.Request["data2"]);
            int valId = int.Parse(context.Request["data1"]);
            try
            {
                DB.ExecuteNonQuery("UPDATE ConfigScanRemoteActionTO SET [TOEnable]=@ex WHERE CSTOid = @id",
                                                DB.NewDBParameter("@id", valId),
                                                DB.NewDBParameter("@ex", pingScan));
                DB.ExecuteNonQuery("insert into tsystemlog (timea,changelog,logtype) values (GETUTCDATE(),'Exclusion rules changed','User')");
            }
            catch (Exception)
            {
                page.Response.StatusCode = 500;
                page.Response.Write("Error saving the rule");
            }
        }

        } // end of class


}
