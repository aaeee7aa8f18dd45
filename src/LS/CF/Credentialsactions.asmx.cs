/*
 * Handles credential-management requests for a page: Load and SelectLoad read an action or type
 * from the request, run SQL scripts from Scripts through DB, and then either fill page controls or
 * write a JsReturnObject as JSON to the response. On postback, Load sends three actions to helpers
 * that only fill one shared result object, then writes it once. On a plain GET, the other actions
 * run directly, and some of them write their own JSON. SelectLoad either returns a DataTable for
 * binding or, on postback, inserts a credential or links selected credentials to a group. All
 * state is per request, read from HttpContext.Current and its Page handler.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Data.SqlClient;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web.Configuration;
using System.Web.SessionState;
using System.Web.UI.WebControls.WebParts;
using System.Web.Script.Services;
using System.Web.Script.Serialization;
using System.Security.Principal;
using log4net;

namespace LS.CF
{
    /// <summary>
    /// Holds no fields, so every call reads what it needs from the current request; each method
    /// must run inside an ASP.NET request whose handler is a Page, or the Page cast throws.
    /// </summary>
    public static class Credentialsactions
    {

        /// <summary>
        /// Dispatches on the action value. On postback the helpers only add rows or error text to
        /// DoneObj, and the JSON is written here, so a failing postback action still gets a JSON
        /// reply. On a first request the actions run directly, and an unknown action throws out of
        /// this method instead of becoming JSON.
        /// </summary>
        public static void Load(object sender, EventArgs e)
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            // One result object per request, passed by ref so the postback helpers' AddedRows and
            // error fields all land in the single write below.
            WS.Exclude.JsReturnObject DoneObj = new WS.Exclude.JsReturnObject();

            if (page.IsPostBack)
            {
                try
                {
                    // Postback actions are read from the query string only, while the GET branch
                    // uses Request[...], which also searches form fields, cookies and server
                    // variables.
                    switch (context.Request.QueryString["action"])
                    {
                        case "editcred":
                            AddCredentialDetails(ref DoneObj);
                            break;
                        case "updatesetting":
                            updatedetails(ref DoneObj);
                            break;
                        case "updateadddetails":
                            UpdateCredentialDetails(ref DoneObj);
                            break;
                        default:
                            // A missing or unknown action lands in the general catch below, so the
                            // client receives this message with Error set.
                            throw new Exception(Resources.strings.CredActnHaveToSpecAction);
                    }

                    // The reply is written before the follow-up script runs; an exception from
                    // that script is then handled by the catch blocks below.
                    page.Response.Write(DoneObj.GetJson());

                    // Runs after each postback action that returns normally; it takes no
                    // parameters.
                    DB.ExecuteDataset(Scripts.CMD_CREDACNT_UPDATECREDONDB);

                }
                catch (SqlException SqlErr)
                {
                    // Adds a placeholder row holding "0" next to the error flag; the general
                    // Exception catch further down does not add it.
                    DoneObj.AddedRows.Add(new string[] { "0" });
                    DoneObj.Error = true;
                    // These two SQL Server error numbers are reported with the already-exists
                    // text; any other SQL error shows its ErrorCode, the spacer string and its
                    // Message.
                    if (SqlErr.Number == 2627 || SqlErr.Number == 2601)
                    {
                        DoneObj.Emsg = Resources.strings.CredActnDataAlreadyExists;
                    }
                    else
                    {
                        DoneObj.Emsg = SqlErr.ErrorCode + Resources.strings.CredActnMsgSpacer + SqlErr.Message;
                    }

                    page.Response.Write(DoneObj.GetJson());
                }
                catch (SqlCeException SqlErr)
                {
                    DoneObj.AddedRows.Add(new string[] { "0" });
                    DoneObj.Error = true;
                    // The SQL Server Compact branch maps NativeError 25016 to the same
                    // already-exists text and reports everything else by code and message.
                    if (SqlErr.NativeError == 25016)
                    {
                        DoneObj.Emsg = Resources.strings.CredActnDataAlreadyExists;
                    }
                    else
                    {
                        DoneObj.Emsg = SqlErr.ErrorCode + Resources.strings.CredActnMsgSpacer + SqlErr.Message;
                    }

                    page.Response.Write(DoneObj.GetJson());
                }
                catch (Exception Err)
                {
                    // Also receives the unknown-action exception and parse errors from the
                    // helpers; only the message is kept.
                    DoneObj.Error = true;
                    DoneObj.Emsg = Err.Message;
                    page.Response.Write(DoneObj.GetJson());
                }
            }//end postback

            else
            {
                // updatesetting and updateadddetails are accepted here but do nothing without a
                // postback; any unlisted action throws uncaught from Load.
                switch (context.Request["action"])
                {
                    case "editcred":
                        EditCredential();
                        break;
                    case "updatesetting":
                    case "updateadddetails":
                        break;
                    case "removeadddetail":
                        DeleteAddDetail();
                        break;
                    case "updateaddaddress":
                        // UpdateAddress and AddAddress write their own JSON through DoneObj,
                        // DeleteAddDetail writes a result object of its own, IpRangeOrder writes
                        // only order numbers, and the remaining actions write nothing.
                        UpdateAddress(ref DoneObj);
                        break;
                    case "removeaddaddress":
                        DeleteAddress();
                        break;
                    case "orderiprange":
                        IpRangeOrder();
                        break;
                    case "addiprange":
                        IpRangeAdd();
                        break;
                    case "addaddress":
                        AddAddress(ref DoneObj);
                        break;
                    case "removecred":
                        DeleteCredential();
                        break;
                    case "editiprange":
                        IpRangeEdit();
                        break;
                    default:
                        throw new Exception(Resources.strings.CredActnHaveToSpecAction);
                }

                // Runs after every GET action that returns normally, including the no-op ones;
                // IpRangeOrder has already run it once itself.
                DB.ExecuteDataset(Scripts.CMD_CREDACNT_UPDATECREDONDB);
            }//end no postback

        }

        /// <summary>
        /// Returns the rows the CMD_CREDACNT_GETCREDDETAILS script yields for one credential id,
        /// passed as credid.
        /// </summary>
        public static DataTable Loadcreddetails(int id)
        {
            return DB.ExecuteDataset(Scripts.CMD_CREDACNT_GETCREDDETAILS, DB.NewDBParameter("credid", id));
        }

        /// <summary>
        /// Renames an IP range collection; int.Parse throws on a missing or non-numeric rangeipcoll
        /// before any database call, and Load does not catch it on the GET path.
        /// </summary>
        private static void IpRangeEdit()
        {
            HttpContext context = HttpContext.Current;
            var id = int.Parse(context.Request["rangeipcoll"]);
            var newname = context.Request["rangename"];
            DB.ExecuteNonQuery(Scripts.CMD_CREDACNT_UPDATERANGECOL, DB.NewDBParameter("@RangeColName", newname), DB.NewDBParameter("@RangeColId", id));
        }

        /// <summary>
        /// Deletes a credential by the raw credid request string, which is passed on without
        /// parsing.
        /// </summary>
        private static void DeleteCredential()
        {
            HttpContext context = HttpContext.Current;
            var id = context.Request["credid"];
            DB.ExecuteNonQuery(Scripts.CMD_CREDACNT_DELETECREDENTIAL, DB.NewDBParameter("credid", id));
        }

        /// <summary>
        /// Inserts an IP address for the address list given by addid, which is bound under the
        /// parameter name credid. It then echoes the IP back as the single added row and writes the
        /// JSON here, on the GET path.
        /// </summary>
        private static void AddAddress(ref WS.Exclude.JsReturnObject doneObj)
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            var addid = context.Request["addid"];
            var ip = context.Request["ip"];
            
            DB.ExecuteNonQuery(Scripts.CMD_CREDACNT_INSERTADRESSTOADD, DB.NewDBParameter("credid", addid), DB.NewDBParameter("IPAddress", ip));
            doneObj.AddedRows.Add(new string[] { ip });
            page.Response.Write(doneObj.GetJson());
        }

        /// <summary>
        /// Adds an IP range collection entry using the insert script for the credential type in
        /// typecred. All three scripts take the same two parameters, and a typecred matching none
        /// of AD, SSH or WMI does nothing. Any database error is replaced by one generic message,
        /// which escapes Load uncaught.
        /// </summary>
        private static void IpRangeAdd()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            // Parsed outside the try, so a bad rangeipcoll surfaces as its own parse exception
            // rather than the generic message.
            var rangeid = int.Parse(context.Request.QueryString["rangeipcoll"]);
            var addexclude = context.Request.QueryString["addexclude"];
            var typecred = context.Request.QueryString["typecred"];

            try
            {
                string sql = string.Empty;
                // typecred is compared as text with each numeric constant's ToString, so a
                // constant of 3 matches "3" but not "03" or " 3".
                if (typecred == Constants.CREDENTIALTYPE_AD.ToString())
                {
                    sql = Scripts.CMD_CREDACNT_INSERTIPRANGECOL;
                    DB.ExecuteDataset(sql, DB.NewDBParameter("addexclude", addexclude), DB.NewDBParameter("credaddid", rangeid));
                }
                else if (typecred == Constants.CREDENTIALTYPE_SSH.ToString())
                {
                    sql = Scripts.CMD_CREDACNT_INSERTIPRANGECOL_2;
                    DB.ExecuteDataset(sql, DB.NewDBParameter("addexclude", addexclude), DB.NewDBParameter("credaddid", rangeid));
                }
                else if (typecred == Constants.CREDENTIALTYPE_WMI.ToString())
                {
                    sql = Scripts.CMD_CREDACNT_INSERTIPRANGECOL_3;
                    DB.ExecuteDataset(sql, DB.NewDBParameter("addexclude", addexclude), DB.NewDBParameter("credaddid", rangeid));
                }
            }
            catch (Exception)
            {
                throw new Exception(Resources.strings.CredActnCouldNotUpdateIPgroup);
            }
        }

        /// <summary>
        /// Saves a new range order. The form fields are taken in posted order, each one's first
        /// value is parsed as a range id, and the running counter is bound as addexclude with that
        /// id as sortorder. For example, fields holding 7, 4 and 9 give updates (1,7), (2,4) and
        /// (3,9). The credential id comes from a query key named after the type constant itself.
        /// </summary>
        private static void IpRangeOrder()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            var typecred = context.Request.QueryString["typecred"];
            int order = 1;
            int rangeid;

            // Request.Form enumerates field names in posted order, and that order alone defines
            // the new positions.
            foreach (string key in context.Request.Form)
            {
                // Writes the current position before the update advances it, so three fields
                // produce the reply text 123. If typecred matches no branch, the counter never
                // advances and the reply is 111.
                page.Response.Write(order);
                rangeid = int.Parse(context.Request.Form.GetValues(key)[0]);
                try
                {
                    // order++ binds the current position and increments it only when one of the
                    // type branches runs.
                    if (typecred == Constants.CREDENTIALTYPE_AD.ToString())
                    {
                        DB.ExecuteDataset(Scripts.CMD_CREDACNT_UPDATERANGEORDER, DB.NewDBParameter("addexclude", order++), DB.NewDBParameter("credaddid", context.Request.QueryString[Constants.CREDENTIALTYPE_AD.ToString()]), DB.NewDBParameter("sortorder", rangeid));
                    }
                    else if (typecred == Constants.CREDENTIALTYPE_SSH.ToString())
                    {
                        DB.ExecuteDataset(Scripts.CMD_CREDACNT_UPDATERANGEORDER_2, DB.NewDBParameter("addexclude", order++), DB.NewDBParameter("credaddid", context.Request.QueryString[Constants.CREDENTIALTYPE_SSH.ToString()]), DB.NewDBParameter("sortorder", rangeid));
                    }
                    else if (typecred == Constants.CREDENTIALTYPE_WMI.ToString())
                    {
                        DB.ExecuteDataset(Scripts.CMD_CREDACNT_UPDATERANGEORDER_3, DB.NewDBParameter("addexclude", order++), DB.NewDBParameter("credaddid", context.Request.QueryString[Constants.CREDENTIALTYPE_WMI.ToString()]), DB.NewDBParameter("sortorder", rangeid));
                    }
                }
                catch (Exception)
                {
                    // The first failing field stops the loop with one generic message; fields
                    // before it have already been sent to the database.
                    throw new Exception(Resources.strings.CredActnCouldNotSaveRangeOrder);
                }
            }

            // Runs the follow-up script here once; Load runs it again after this method returns.
            DB.ExecuteDataset(Scripts.CMD_CREDACNT_UPDATECREDONDB);
        }

        /// <summary>
        /// Deletes one address entry, binding the raw credid request value as addexclude.
        /// </summary>
        private static void DeleteAddress()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            var id = context.Request["credid"];
            DB.ExecuteNonQuery(Scripts.CMD_CREDACNT_DELETEADDDETAIL, DB.NewDBParameter("addexclude", id));
        }

        /// <summary>
        /// Updates one address, binding addid as addexclude and the new ip as credaddid, and writes
        /// the JSON itself. Errors are caught here and written as JSON, so Load still runs its
        /// follow-up script after a failed update.
        /// </summary>
        private static void UpdateAddress(ref WS.Exclude.JsReturnObject doneObj)
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            try
            {
                var ip = context.Request["ip"];
                var addid = context.Request["addid"];
                DB.ExecuteNonQuery(Scripts.CMD_CREDACNT_UPDATEADDRESS, DB.NewDBParameter("addexclude", addid), DB.NewDBParameter("credaddid", ip));
                doneObj.AddedRows.Add(new string[] { ip });
                page.Response.Write(doneObj.GetJson());
            }
            catch (Exception Err)
            {
                doneObj.Error = true;
                doneObj.Emsg = Err.Message;
                page.Response.Write(doneObj.GetJson());
            }
        }

        /// <summary>
        /// Inserts a new credential from the posted username, ipadd, password and typecred. It then
        /// adds a row of new id, type label, IP and user name to doneObj. Errors never leave this
        /// method: they set Error and Emsg, so Load writes them in its normal reply and still runs
        /// its follow-up script.
        /// </summary>
        private static void UpdateCredentialDetails(ref WS.Exclude.JsReturnObject doneObj)
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            try
            {
                // A missing username becomes an empty string; the other values stay null when
                // missing, and a missing or non-numeric typecred throws into the general catch.
                var Username = context.Request["username"] ?? "";
                var IPAddress = context.Request["ipadd"];
                var password = context.Request["password"];
                var typecred = int.Parse(context.Request["typecred"]);
                int CredentialStatus = 0;

                // An empty password gives status 1, otherwise 0; a missing password is null and
                // does not count as empty.
                if (password == string.Empty)
                {
                    CredentialStatus = 1;

                }

                UserValidator.CredentialStatus authres;
                // Only WMI credentials whose password differs from the CLIENT_HIDDEN_VALUE
                // placeholder are checked against UserValidator.
                if (typecred == Constants.CREDENTIALTYPE_WMI && password != Constants.CLIENT_HIDDEN_VALUE)
                {
                    authres = UserValidator.ValidateCredentials(Username, password);
                    // Only LoginFailure aborts; any other status returned by the validator lets
                    // the insert go ahead.
                    if (authres == UserValidator.CredentialStatus.LoginFailure)
                        throw new Exception(Resources.strings.CredActnCouldNotAddUser);
                }

                // The placeholder selects the insert script without a password; any other value,
                // including an empty one, uses the script with a password.
                string sql = Scripts.CMD_CREDACNT_INSERTCREDENTIAL;
                if (password != Constants.CLIENT_HIDDEN_VALUE)
                {
                    sql = Scripts.CMD_CREDACNT_INSERTCREDENTIALWITHPASSWORD;
                }

                // Encryption runs after the script choice, so the placeholder is encrypted and
                // bound too, while an empty password is bound as empty.
                if (password != string.Empty)
                {
                    password = Password.Encrypt(password);
                }

                int insertedCredId;
                // ExecuteInsert hands back the new row's id through insertedCredId, which becomes
                // the first cell of the reply row.
                DB.ExecuteInsert(sql, out insertedCredId, DB.NewDBParameter("username", Username), DB.NewDBParameter("addexclude", IPAddress), DB.NewDBParameter("password", password), DB.NewDBParameter("CredentialStatus", CredentialStatus), DB.NewDBParameter("typecred", typecred));

                // Row layout is id, type label, IP, user name; for example, id 12 with typecred 1
                // gives "12", the CredActnWMI text, the IP and the user.
                doneObj.AddedRows.Add(new string[] { insertedCredId.ToString(), GetType(typecred), IPAddress, Username });


            }
            catch (SqlException SqlErr)
            {
                doneObj.Error = true;
                if (SqlErr.Number == 2627 || SqlErr.Number == 2601)
                {
                    doneObj.Emsg = Resources.strings.CredActnUserPassAlreadyExists;
                }
                else
                {
                    doneObj.Emsg = SqlErr.ErrorCode + Resources.strings.CredActnMsgSpacer + SqlErr.Message;
                }
            }
            catch (SqlCeException SqlErr)
            {
                doneObj.Error = true;
                if (SqlErr.NativeError == 25016)
                {
                    doneObj.Emsg = Resources.strings.CredActnUserPassAlreadyExists;
                }
                else
                {
                    doneObj.Emsg = SqlErr.ErrorCode + Resources.strings.CredActnMsgSpacer + SqlErr.Message;
                }
            }
            catch (Exception Err)
            {
                doneObj.Error = true;
                doneObj.Emsg = Err.Message;
            }

        }

        /// <summary>
        /// Deletes an address detail by the numeric searchvalue and writes its own JSON, separate
        /// from Load's DoneObj; parse and database errors go into that JSON instead of being
        /// thrown.
        /// </summary>
        private static void DeleteAddDetail()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            WS.Exclude.JsReturnObject doneObj = new WS.Exclude.JsReturnObject();

            try
            {
                int addid = int.Parse(context.Request["searchvalue"]);
                DB.ExecuteNonQuery(Scripts.CMD_CREDACNT_DELETEADDETAIL, DB.NewDBParameter("credid", addid));
            }
            catch (Exception Err)
            {
                doneObj.Error = true;
                doneObj.Emsg = Err.Message;
            }

            page.Response.Write(doneObj.GetJson());

        }

        /// <summary>
        /// Updates the credential identified by searchvalue, building the SQL from script pieces.
        /// An encrypt-password clause goes between the two parts when the password is neither empty
        /// nor the placeholder, an empty-password clause when it is empty, and nothing for the
        /// placeholder. For example, "abc" yields UPDATECREDENTIAL + SETENCRYPTPASSWORD +
        /// UPDATECREDENTIAL_Part2. There is no try here, so errors reach Load's catch blocks.
        /// </summary>
        private static void updatedetails(ref WS.Exclude.JsReturnObject doneObj)
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            // Read from the query string only; a missing or non-numeric value throws into Load's
            // general catch before any SQL is built.
            var credid = int.Parse(context.Request.QueryString["searchvalue"]);
            var credusername = context.Request["username"] ?? "";
            var addexclude = context.Request["ipadd"];
            var credpassword = context.Request["password"];
            var sql = Scripts.CMD_CREDACNT_UPDATECREDENTIAL;

            if (credpassword != Constants.CLIENT_HIDDEN_VALUE && credpassword != string.Empty) { sql += Scripts.CMD_CREDACNT_SETENCRYPTPASSWORD; }
            if (credpassword == string.Empty) { sql += Scripts.CMD_CREDACNT_SETEMPTYPASSWORD; }
            sql += Scripts.CMD_CREDACNT_UPDATECREDENTIAL_Part2;

            // The password is encrypted after the SQL is built, so the clause choice above sees
            // the plain value; the placeholder is then encrypted and bound like any other
            // non-empty value.
            if (credpassword != string.Empty)
            {
                credpassword = Password.Encrypt(credpassword);
            }

            object[] inputs = { DB.NewDBParameter("credid", credid), DB.NewDBParameter("username", credusername), DB.NewDBParameter("addexclude", addexclude), DB.NewDBParameter("password", credpassword) };
            DB.ExecuteNonQuery(sql, inputs);
            // The reply row holds IP then user name, with no id, unlike the insert paths.
            doneObj.AddedRows.Add(new string[] { addexclude, credusername });
        }

        /// <summary>
        /// Saves one scan credential against the id read first from the database, choosing the type
        /// from the lower-cased searchvalue. Each known type joins a base script, an optional
        /// password piece when the password is not the placeholder, and the common end script.
        /// Every type binds the user name as addexclude, the password as credaddid and the id as
        /// sortorder.
        /// </summary>
        private static void AddCredentialDetails(ref WS.Exclude.JsReturnObject doneObj)
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            string username = context.Request.Form["username"];
            string credpassword = context.Request.Form["credpassword"];

            string sql = string.Empty;
            // Takes the first cell of the first row; an empty result throws here, before anything
            // is saved.
            string credid = DB.ExecuteDataset(Scripts.CMD_CREDACNT_GETSCANCREDID).Rows[0][0].ToString();
            UserValidator.CredentialStatus authres;
            // A missing searchvalue throws on ToLower, and Load's general catch reports it.
            string credtype = context.Request.QueryString["searchvalue"].ToLower();

            if (credtype == Constants.SCANCRED_WINDOWS)
            {
                sql = Scripts.CMD_CREDACNT_SCANCRED1;
                if (credpassword != Constants.CLIENT_HIDDEN_VALUE)
                {
                    sql += Scripts.CMD_CREDACNT_SCANCRED1_PASSWORD;
                }
                sql += Scripts.CMD_CREDACNT_SCANCRED_END;

                // Only a non-placeholder Windows password is validated, and only LoginFailure
                // stops the save.
                if (context.Request.Form["credpassword"] != Constants.CLIENT_HIDDEN_VALUE)
                {
                    authres = UserValidator.ValidateCredentials(username, context.Request.Form["credpassword"]);
                    if (authres == UserValidator.CredentialStatus.LoginFailure)
                        throw new Exception(Resources.strings.CredActnCouldNotValidateUser);
                }
            }
            else if (credtype == Constants.SCANCRED_DEFAULT)
            {
                // For the default type, the placeholder replaces the whole base with the
                // GETSCANCREDID script, and the end script is appended to that.
                sql = Scripts.CMD_CREDACNT_SCANCRED2;
                if (credpassword == Constants.CLIENT_HIDDEN_VALUE)
                {
                    sql = Scripts.CMD_CREDACNT_GETSCANCREDID;
                }
                sql += Scripts.CMD_CREDACNT_SCANCRED_END;
            }
            else if (credtype == Constants.SCANCRED_SNMP)
            {
                sql = Scripts.CMD_CREDACNT_SCANCRED3;
                if (credpassword != Constants.CLIENT_HIDDEN_VALUE)
                {
                    sql += Scripts.CMD_CREDACNT_SCANCRED3_PASSWORD;
                }
                sql += Scripts.CMD_CREDACNT_SCANCRED_END;
            }
            else if (credtype == Constants.SCANCRED_SSH)
            {
                sql = Scripts.CMD_CREDACNT_SCANCRED4;
                if (credpassword != Constants.CLIENT_HIDDEN_VALUE)
                {
                    sql += Scripts.CMD_CREDACNT_SCANCRED4_PASSWORD;
                }
                sql += Scripts.CMD_CREDACNT_SCANCRED_END;
            }

            // Only an empty password stays unencrypted; the placeholder is encrypted and bound
            // like a real password.
            if (context.Request.Form["credpassword"] != string.Empty)
            {
                credpassword = Password.Encrypt(credpassword);
            }

            object[] inputs = { DB.NewDBParameter("addexclude", username), DB.NewDBParameter("credaddid", credpassword), DB.NewDBParameter("sortorder", credid) };
            DB.ExecuteNonQuery(sql, inputs);
            // The reply row carries only the user name.
            doneObj.AddedRows.Add(new string[] { username });
        }

        /// <summary>
        /// On a GET, fills the page's username input with the URL-decoded creduser value. When
        /// searchvalue equals the CredActnWMI text, it hides cred1holder, shows the username input
        /// inline with the no-IP text and sets the panel header to the group-name label. Each
        /// FindControl cast throws if its control is missing or of another type.
        /// </summary>
        private static void EditCredential()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            var editId = context.Request.QueryString["creduser"];
            ((HtmlInputText)page.FindControl("username")).Value = context.Server.UrlDecode(editId);

            if (context.Request.QueryString["searchvalue"] == Resources.strings.CredActnWMI)
            {
                page.FindControl("cred1holder").Visible = false;
                ((HtmlInputText)page.FindControl("username")).Style.Add(HtmlTextWriterStyle.Display, "inline");
                ((HtmlInputText)page.FindControl("username")).Value = Resources.strings.CredActnNoIp;
                ((HtmlGenericControl)page.FindControl("panel1header")).InnerText = Resources.strings.CredActnGroupName;
            }
        }

        /// <summary>
        /// Maps a type to its display label through its string form: "0", "1", "2" and "3" give
        /// CredActnLAD, CredActnWMI, CredActnSNMP and CredActnSSH, and anything else gives
        /// CredActnUnknow. Because it switches on ToString, the int 1 and the string "1" give the
        /// same label, and a null argument throws.
        /// </summary>
        public static string GetType(object type)
        {

            switch (type.ToString())
            {
                case "0":
                    return Resources.strings.CredActnLAD;
                case "1":
                    return Resources.strings.CredActnWMI;
                case "2":
                    return Resources.strings.CredActnSNMP;
                case "3":
                    return Resources.strings.CredActnSSH;
            }
            return Resources.strings.CredActnUnknow;
        }

        /// <summary>
        /// On a GET, returns a DataTable chosen from typecred and sync for the page to bind. On
        /// postback it returns an empty table and instead either inserts a credential, when a
        /// password field is present, or links the selected credentials to a group; both postback
        /// paths write JSON.
        /// </summary>
        public static DataTable SelectLoad(object sender, EventArgs e)
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            WS.Exclude.JsReturnObject doneObj = new WS.Exclude.JsReturnObject();
            DataTable datas = new DataTable();

            if (!page.IsPostBack)
            {
                // Branches are tried in order, so the SNMP v1/v2 type wins whatever sync is. For
                // the CredActnLAD text, sync "1" picks CMD_CREDACNT_43, while sync "0" fails every
                // earlier test and picks CMD_CREDACNT_46. A missing sync counts as not "0".
                if (context.Request.QueryString["typecred"] == Constants.CREDENTIALTYPE_SNMPv1v2.ToString())
                {
                    datas = DB.ExecuteDataset(Scripts.CMD_CREDACNT_42);
                }
                else if (context.Request.QueryString["typecred"] == Resources.strings.CredActnLAD && context.Request.QueryString["sync"] != "0")
                {
                    string sql = Scripts.CMD_CREDACNT_43;
                    datas = DB.ExecuteDataset(sql, DB.NewDBParameter("addexclude", context.Request.QueryString["searchvalue"]));
                }
                else if (context.Request.QueryString["typecred"] == Constants.CREDENTIALTYPE_WMI.ToString() && context.Request.QueryString["sync"] != "0")
                {
                    string sql = Scripts.CMD_CREDACNT_44;
                    datas = DB.ExecuteDataset(sql, DB.NewDBParameter("addexclude", context.Request.QueryString["searchvalue"]));
                }
                else if (context.Request.QueryString["sync"] != "0")
                {
                    string sql = Scripts.CMD_CREDACNT_45;
                    datas = DB.ExecuteDataset(sql, DB.NewDBParameter("addexclude", context.Request.QueryString["searchvalue"]));
                }
                else if (context.Request.QueryString["typecred"] == Resources.strings.CredActnLAD && context.Request.QueryString["sync"] == "0")
                {
                    datas = DB.ExecuteDataset(Scripts.CMD_CREDACNT_46);
                }
                else if (context.Request.QueryString["typecred"] != Resources.strings.CredActnLAD && context.Request.QueryString["sync"] == "0")
                {
                    datas = DB.ExecuteDataset(Scripts.CMD_CREDACNT_47);
                }
            }
            else
            {
                // Any password value, even an empty one, routes to AddSelFill; only a missing
                // field leads to the bulk-link path. AddSelFill's own errors go into doneObj, but
                // an exception from this follow-up script leaves SelectLoad uncaught.
                if (context.Request["password"] != null)
                {
                    AddSelFill(ref doneObj);
                    DB.ExecuteDataset(Scripts.CMD_CREDACNT_UPDATECREDONDB);
                    page.Response.Write(doneObj.GetJson());
                }
                else
                {
                    try
                    {
                        var jss = new JavaScriptSerializer();
                        // objecttoedit must be a JSON array of strings holding numeric credential
                        // ids; bad JSON or a non-numeric id ends in the general catch, after
                        // earlier ids have already been sent to the database.
                        Array objtoupdate = (Array)jss.Deserialize(context.Request["objecttoedit"], typeof(string[]));
                        string adOrwmiorsnmp = context.Request.QueryString["searchvalue"];
                        // The sort order starts at 500 and rises by one per linked id in the
                        // branches that bind it, so three ids get 500, 501 and 502; the SNMP
                        // branch neither binds nor advances it.
                        int sortorder = 500;
                        // With sync "0", the group name comes from the posted adname instead of
                        // searchvalue.
                        if (context.Request["sync"] == "0")
                        {
                            adOrwmiorsnmp = context.Request["adname"];
                        }

                        // Status is 0 when the checkbox equals the checked value and 1 otherwise,
                        // including when absent; only the LAD branch binds it.
                        int status = (context.Request["cb"] == Constants.CLIENT_CHECKED_VALUE ? 0 : 1);
                        foreach (string o in objtoupdate)
                        {
                            int oid = int.Parse(o);

                            if (context.Request.QueryString["typecred"] == Resources.strings.CredActnLAD)
                            {
                                string sql = Scripts.CMD_CREDACNT_49;
                                DB.ExecuteNonQuery(sql, DB.NewDBParameter("addexclude", adOrwmiorsnmp), DB.NewDBParameter("credaddid", oid), DB.NewDBParameter("sortorder", sortorder++), DB.NewDBParameter("status", status));
                            }
                            else if (context.Request.QueryString["typecred"] == Constants.CREDENTIALTYPE_WMI.ToString())
                            {
                                string sql = Scripts.CMD_CREDACNT_50;
                                DB.ExecuteNonQuery(sql, DB.NewDBParameter("addexclude", adOrwmiorsnmp), DB.NewDBParameter("credaddid", oid), DB.NewDBParameter("sortorder", sortorder++));
                            }
                            else if (context.Request["typecred"] == Constants.CREDENTIALTYPE_SNMPv1v2.ToString())
                            {
                                string sql = Scripts.CMD_CREDACNT_51;
                                DB.ExecuteNonQuery(sql, DB.NewDBParameter("addexclude", adOrwmiorsnmp), DB.NewDBParameter("credaddid", oid));
                            }
                            else
                            {
                                string sql = Scripts.CMD_CREDACNT_52;
                                DB.ExecuteNonQuery(sql, DB.NewDBParameter("addexclude", adOrwmiorsnmp), DB.NewDBParameter("credaddid", oid), DB.NewDBParameter("sortorder", sortorder++));
                            }

                            // Reloads the linked credential to build the reply row of id, type
                            // label, user name and group; an empty result throws on Rows[0] into
                            // the general catch.
                            DataTable credrow = DB.ExecuteDataset(Scripts.CMD_CREDACNT_53, DB.NewDBParameter("addexclude", oid));
                            doneObj.AddedRows.Add(new string[] { oid.ToString(), GetType(credrow.Rows[0]["CredType"].ToString()), credrow.Rows[0]["Username"].ToString(), adOrwmiorsnmp });
                        }

                        // Runs once after all ids are linked, not once per id.
                        DB.ExecuteDataset(Scripts.CMD_CREDACNT_UPDATECREDONDB);

                        page.Response.Write(doneObj.GetJson());
                    }
                    catch (SqlException SqlErr)
                    {
                        // The noun in the duplicate message depends on typecred: the SNMP v1/v2
                        // type names a Windows user, the LAD text names a Windows IP, and anything
                        // else a specific IP.
                        string target = string.Empty;
                        if (context.Request["typecred"] == Constants.CREDENTIALTYPE_SNMPv1v2.ToString())
                        {
                            target = Resources.strings.CredActnWindowsUser;
                        }
                        else if (context.Request["typecred"] == Resources.strings.CredActnLAD)
                        {
                            target = Resources.strings.CredActnWindowsIP;
                        }
                        else
                        {
                            target = Resources.strings.CredActnSpecificIP;
                        }
                        doneObj.Error = true;
                        if (SqlErr.Number == 2627 || SqlErr.Number == 2601)
                        {
                            // The target appears twice, framed by three resource strings.
                            doneObj.Emsg = Resources.strings.CredActnExampleOf + target + Resources.strings.CredActnAlreadyExists1 + target + Resources.strings.CredActnAlreadyExists2;
                        }
                        else
                        {
                            doneObj.Emsg = SqlErr.ErrorCode + Resources.strings.CredActnMsgSpacer + SqlErr.Message;
                        }

                        page.Response.Write(doneObj.GetJson());
                    }
                    catch (SqlCeException SqlErr)
                    {
                        string target = string.Empty;
                        if (context.Request["typecred"] == Constants.CREDENTIALTYPE_SNMPv1v2.ToString())
                        {
                            target = Resources.strings.CredActnWindowsUser;
                        }
                        else if (context.Request["typecred"] == Resources.strings.CredActnLAD)
                        {
                            target = Resources.strings.CredActnWindowsIP;
                        }
                        else
                        {
                            target = Resources.strings.CredActnSpecificIP;
                        }
                        doneObj.Error = true;
                        if (SqlErr.NativeError == 25016)
                        {
                            doneObj.Emsg = Resources.strings.CredActnExampleOf + target + Resources.strings.CredActnAlreadyExists1 + target + Resources.strings.CredActnAlreadyExists2;
                        }
                        else
                        {
                            doneObj.Emsg = SqlErr.ErrorCode + Resources.strings.CredActnMsgSpacer + SqlErr.Message;
                        }

                        page.Response.Write(doneObj.GetJson());
                    }
                    catch (Exception Err)
                    {
                        doneObj.Error = true;
                        doneObj.Emsg = Err.Message;
                        page.Response.Write(doneObj.GetJson());
                    }
                }
            }

            return datas;


        }

        /// <summary>
        /// Inserts a credential from the posted fields and, for the LAD, SSH or SNMP v1/v2 types,
        /// links the new id to the group named by searchvalue or else adname. When Request typecred
        /// matches none of those three, no link is made and the row's group cell stays empty.
        /// Errors are reported in doneObj rather than thrown.
        /// </summary>
        private static void AddSelFill(ref WS.Exclude.JsReturnObject doneObj)
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            try
            {
                string username = context.Request["username"] ?? "";
                string ipadd = context.Request["ipadd"];
                string password = context.Request["password"];
                // Without a posted typecred, the credential is stored as WMI; a non-numeric value
                // throws into the general catch.
                int typecred = Constants.CREDENTIALTYPE_WMI;
                if (context.Request.Form["typecred"] != null)
                {
                    typecred = int.Parse(context.Request.Form["typecred"]);
                }

                // Status and script selection follow the same rules as UpdateCredentialDetails: an
                // empty password gives status 1, the placeholder picks the insert without a
                // password, and every non-empty value is encrypted.
                int status = 0;
                if (password == string.Empty)
                {
                    status = 1;
                }

                string sql = Scripts.CMD_CREDACNT_INSERTCREDENTIAL;
                if (password != Constants.CLIENT_HIDDEN_VALUE)
                {
                    sql = Scripts.CMD_CREDACNT_INSERTCREDENTIALWITHPASSWORD;
                }

                if (password != string.Empty)
                {
                    password = Password.Encrypt(password);
                }

                int adid;
                DB.ExecuteInsert(sql, out adid, DB.NewDBParameter("username", username), DB.NewDBParameter("addexclude", ipadd), DB.NewDBParameter("password", password), DB.NewDBParameter("CredentialStatus", status), DB.NewDBParameter("typecred", typecred));

                string adOrwmiorsnmp = string.Empty;
                object[] inputs;

                if (context.Request["typecred"] == Resources.strings.CredActnLAD)
                {
                    // ?? falls back to adname only when searchvalue is absent, not when it is an
                    // empty string.
                    adOrwmiorsnmp = context.Request["searchvalue"] ?? context.Request["adname"];
                    sql = Scripts.CMD_CREDACNT_49;
                    // A new LAD link gets the fixed sort order 500 and status 0, unlike the bulk
                    // path, which counts up from 500 and takes status from the checkbox.
                    inputs = new object[] { DB.NewDBParameter("addexclude", adOrwmiorsnmp), DB.NewDBParameter("credaddid", adid), DB.NewDBParameter("sortorder", 500), DB.NewDBParameter("status", 0) };
                    DB.ExecuteNonQuery(sql, inputs);
                }
                else if (context.Request["typecred"] == Constants.CREDENTIALTYPE_SSH.ToString())
                {
                    adOrwmiorsnmp = context.Request["searchvalue"] ?? context.Request["adname"];
                    sql = Scripts.CMD_CREDACNT_92;
                    inputs = new object[] { DB.NewDBParameter("addexclude", adOrwmiorsnmp), DB.NewDBParameter("credaddid", adid), DB.NewDBParameter("sortorder", 500) };
                    DB.ExecuteNonQuery(sql, inputs);
                }
                else if (context.Request["typecred"] == Constants.CREDENTIALTYPE_SNMPv1v2.ToString())
                {
                    adOrwmiorsnmp = context.Request["searchvalue"] ?? context.Request["adname"]; 
                    sql = Scripts.CMD_CREDACNT_51;
                    inputs = new object[] { DB.NewDBParameter("addexclude", adOrwmiorsnmp), DB.NewDBParameter("credaddid", adid) };
                    DB.ExecuteNonQuery(sql, inputs);
                }

                // Success is signalled with the text "Done"; the catch blocks overwrite it on
                // failure.
                doneObj.Emsg = "Done";
                // Row layout is id, type label, IP, user name and group, one cell more than
                // UpdateCredentialDetails produces.
                doneObj.AddedRows.Add(new string[] { adid.ToString(), GetType(typecred), ipadd, username, adOrwmiorsnmp });
            }
            catch (SqlException SqlErr)
            {
                string target = string.Empty;
                // Only two nouns are used here: the LAD text gives the Windows IP wording, and
                // every other type gives the specific-IP wording.
                if (context.Request["typecred"] == Resources.strings.CredActnLAD)
                {
                    target = Resources.strings.CredActnWindowsIP;
                }
                else
                {
                    target = Resources.strings.CredActnSpecificIP;
                }
                doneObj.Error = true;
                if (SqlErr.Number == 2627 || SqlErr.Number == 2601)
                {
                    doneObj.Emsg = Resources.strings.CredActnExampleOf + target + Resources.strings.CredActnAlreadyExists1 + target + Resources.strings.CredActnAlreadyExists2;
                }
                else
                {
                    doneObj.Emsg = SqlErr.ErrorCode + Resources.strings.CredActnMsgSpacer + SqlErr.Message;
                }

            }
            catch (SqlCeException SqlErr)
            {
                string target = string.Empty;
                if (context.Request["typecred"] == Resources.strings.CredActnLAD)
                {
                    target = Resources.strings.CredActnWindowsIP;
                }
                else
                {
                    target = Resources.strings.CredActnSpecificIP;
                }
                doneObj.Error = true;
                if (SqlErr.NativeError == 25016)
                {
                    doneObj.Emsg = Resources.strings.CredActnExampleOf + target + Resources.strings.CredActnAlreadyExists1 + target + Resources.strings.CredActnAlreadyExists2;
                }
                else
                {
                    doneObj.Emsg = SqlErr.ErrorCode + Resources.strings.CredActnMsgSpacer + SqlErr.Message;
                }

            }
            catch (Exception Err)
            {
                doneObj.Error = true;
                doneObj.Emsg = Err.Message;
            }

            // Sits outside the try, so it also runs after a failed insert; SelectLoad then runs
            // the same script again.
            DB.ExecuteDataset(Scripts.CMD_CREDACNT_UPDATECREDONDB);
        }

    }
}
