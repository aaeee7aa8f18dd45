/*
 * Handles the user pages' action requests by picking a helper from the action value. Plain
 * requests add or edit FTP accounts, edit a web user's role, set an option, or delete saved
 * queries, menus or FTP accounts, while postbacks add a web user or re-save an FTP account. Each
 * helper reads its own request values and calls one named database statement. The add and edit
 * helpers answer with a JsReturnObject as JSON whose row echoes a request value or the saved data.
 * The option and delete helpers answer a failure with a 500 status and the exception message.
 */
using System;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.IO;
using System.Web;
using System.Web.UI;
using LS.WS.Exclude;

namespace LS.CF
{
    public static class UserpagesActions
    {
        /// <summary>
        /// An action that matches no case, or is missing, produces no response body.
        /// </summary>
        public static void Load(object sender, EventArgs e)
        {
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext c = HttpContext.Current;

            // The same action key is read in both branches, but each set of names only works in
            // its own branch; for example, addwebuser sent without a postback is ignored.
            if (!p.IsPostBack)
            {
                switch (c.Request["action"])
                {
                    case "addedit": addedit(p, c); break;
                    case "editrol": editWebUser(p, c); break;
                    case "setoption": setOption(p, c); break;
                    case "delqry": deleteSavedQry(p, c); break;
                    case "delmenu": deleteSavedMenu(p, c); break;
                    case "delftp": deleteFtpuser(p, c); break;

                }
            }
            else
            {
                switch (c.Request["action"])
                {
                    case "addwebuser": insertWebUser(); break;
                    case "remedit": remedit(p, c); break;
                }
            }




        }




        private static void deleteFtpuser(Page p, HttpContext c)
        {
            string ftpname = c.Request["name"];
            string servername = c.Request["servername"];
            try
            {
                DB.ExecuteNonQuery("del9",
                    DB.NewDBParameter("servername", servername),
                    DB.NewDBParameter("name", ftpname)
                    );

            }
            catch (Exception ex)
            {
                p.Response.StatusCode = 500;
                p.Response.Write(ex.Message);
            }
        }

        private static void deleteSavedMenu(Page p, HttpContext c)
        {
            try
            {
                // Parsed inside the try, so a missing or non-numeric menuid becomes a 500 response
                // rather than an unhandled exception.
                int reportid = int.Parse(c.Request["menuid"]);
                DB.ExecuteNonQuery("del11",
                    DB.NewDBParameter("servername", reportid)

                    );

            }
            catch (Exception ex)
            {
                p.Response.StatusCode = 500;
                p.Response.Write(ex.Message);
            }
        }



        private static void deleteSavedQry(Page p, HttpContext c)
        {
            string name = c.Request["name"];
            try
            {
                // The saved query name is bound to the servername parameter, and del13 gets no
                // other value.
                DB.ExecuteNonQuery("del13",
                    DB.NewDBParameter("servername", name)
                    );

            }
            catch (Exception ex)
            {
                p.Response.StatusCode = 500;
                p.Response.Write(ex.Message);
            }
        }

        private static void addedit(Page p, HttpContext c)
        {
            JsReturnObject jsObj = new JsReturnObject();

            try
            {
                // Each value falls back to a second request key when the first is missing: the
                // first parameter falls back to newname, and the name, password and directory
                // length fall back to uptobrowser.
                string ftpname1 = (c.Request["name"] ?? c.Request["newname"]);
                string ftpname2 = (c.Request["name"] ?? c.Request["uptobrowser"]);
                string password = c.Request["password"] ?? c.Request["uptobrowser"];
                int ftpdirlength = 1000;
                // The parsed number is sent as the allow_ftp parameter of upd_mergeftpuser.
                int.TryParse(c.Request["ftpdirlength"] ?? c.Request["uptobrowser"], out ftpdirlength);

                DB.ExecuteNonQuery("upd_mergeftpuser",
            DB.NewDBParameter("servername", ftpname1),
            DB.NewDBParameter("name", ftpname2),
            DB.NewDBParameter("password", password),
            DB.NewDBParameter("allow_ftp", ftpdirlength)

            );
                // On success the row echoes uptobrowser back to the browser.
                jsObj.AddedRows.Add(new string[] { c.Request["uptobrowser"] });



            }
            catch (SqlException sqlex)
            {
                jsObj.AddedRows.Add(new string[] { c.Request["uptobrowser"] });
                jsObj.Error = true;
                // 2627 and 2601 are SQL Server's duplicate-key errors for a unique constraint and
                // a unique index, so these become a readable message. Other SQL errors show their
                // code and text.
                if (sqlex.Number == 2627 || sqlex.Number == 2601)
                {
                    jsObj.Emsg = "FTP Account Name already exists. Please try another name.";
                }
                else
                {
                    jsObj.Emsg = sqlex.ErrorCode + ": " + sqlex.Message;
                }
            }
            catch (SqlCeException sqlce)
            {
                jsObj.AddedRows.Add(new string[] { c.Request["uptobrowser"] });
                jsObj.Error = true;
                // 25016 is the SQL Server Compact error for a duplicate value in a unique index,
                // so both catch blocks give the same message whichever engine is in use.
                if (sqlce.NativeError == 25016)
                {
                    jsObj.Emsg = "FTP Account Name already exists. Please try another name.";
                }
                else
                {
                    jsObj.Emsg = sqlce.ErrorCode + ": " + sqlce.Message;
                }
            }
            catch (System.Exception ex)
            {
                // Non-database failures echo newname rather than uptobrowser in the row.
                jsObj.Error = true;
                jsObj.Emsg = ex.Message;
                jsObj.AddedRows.Add(new string[] { c.Request["newname"] });
            }

            // Written after the try on every path, so the caller gets one JSON object whether or
            // not it is marked as an error.
            p.Response.Write(jsObj.GetJson());
        }

        private static void remedit(Page p, HttpContext c)
        {
            JsReturnObject jsObj = new JsReturnObject();

            try
            {
                string password = c.Request["password"];
                string ftpname = c.Request["name"];
                string servername = c.Request["servername"];
                // Check boxes count as set only when posted as on. ftpdirlength uses int.Parse, so
                // a missing or non-numeric value ends in the general catch.
                int allow_ftp = c.Request["allow_ftp"] == "on" ? 1 : 0;
                int allow_dirs_custom = c.Request["allow_dirs_custom"] == "on" ? 1 : 0;
                int sameasftproot = c.Request["sameasftproot"] == "on" ? 1 : 0;
                int ftpdirlength = int.Parse(c.Request["ftpdirlength"]);
                // Request values are bound by position: the password goes in the servername
                // parameter, the server name goes in the password parameter, and sameasftproot
                // travels as usesnmplookups.
                DB.ExecuteDataset("upd_addftpuser",
             DB.NewDBParameter("servername", password),
             DB.NewDBParameter("name", ftpname),
             DB.NewDBParameter("password", servername),
             DB.NewDBParameter("ftpdirlength", ftpdirlength),
             DB.NewDBParameter("allow_ftp", allow_ftp),
             DB.NewDBParameter("allow_dirs_custom", allow_dirs_custom),
             DB.NewDBParameter("usesnmplookups", sameasftproot)
             );

                string options = "<select>";
                // Builds a select listing the files in the site's images folder except Thumbs.db,
                // marking as selected the file whose name equals the posted servername.
                DirectoryInfo dir = new DirectoryInfo(c.Server.MapPath("~/images/"));
                FileInfo[] files = dir.GetFiles();
                foreach (FileInfo file in files)
                {
                    if (file.Name != "Thumbs.db")
                    {
                        options = options + "<option value=\"" + file.Name + "\"";
                        if (servername == file.Name)
                        {
                            options += " selected=\"selected\"";
                        }
                        options = options + ">" + file.Name + "</option>";
                    }
                }
                options += "</select>";

                // The posted servername is used as an image file name under images, HTML-encoded
                // and with General.PathPrefix in front.
                string strImage = "<img src=\"" + General.PathPrefix() + "images/" + HttpUtility.HtmlEncode(servername) + "\" />";

                // The returned row holds eight cells in table order: image, account name,
                // password, image picker, directory length, and three read-only check boxes shown
                // checked when their flag is 1.
                jsObj.AddedRows.Add(new string[] { strImage, HttpUtility.HtmlEncode(ftpname), HttpUtility.HtmlEncode(password), options, ftpdirlength.ToString(),
                    "<input type=\"checkbox\" disabled=\"disabled\" " + ChkBoxAux(sameasftproot) + " name=\"sameasftproot\" />",
                    "<input type=\"checkbox\" disabled=\"disabled\" " + ChkBoxAux(allow_dirs_custom) + " name=\"allow_dirs_custom\" />",
                    "<input type=\"checkbox\" disabled=\"disabled\" " + ChkBoxAux(allow_ftp) + " name=\"allow_ftp\" />" });


            }
            catch (SqlException sqlex)
            {
                // Database failures echo the literal text ftpname, not the posted name.
                jsObj.AddedRows.Add(new string[] { "ftpname" });
                jsObj.Error = true;
                if (sqlex.Number == 2627 || sqlex.Number == 2601)
                {
                    jsObj.Emsg = "FTP Account Name already exists. Please try another name.";
                }
                else
                {
                    jsObj.Emsg = sqlex.ErrorCode + ": " + sqlex.Message;
                }
            }
            catch (SqlCeException sqlce)
            {
                jsObj.AddedRows.Add(new string[] { "ftpname" });
                jsObj.Error = true;
                if (sqlce.NativeError == 25016)
                {
                    jsObj.Emsg = "FTP Account Name already exists. Please try another name.";
                }
                else
                {
                    jsObj.Emsg = sqlce.ErrorCode + ": " + sqlce.Message;
                }
            }
            catch (Exception ex)
            {
                jsObj.Error = true;
                jsObj.Emsg = ex.Message;
                jsObj.AddedRows.Add(new string[] { c.Request["newname"] });
            }

            p.Response.Write(jsObj.GetJson());
        }

        private static void editWebUser(Page p, HttpContext c)
        {
            JsReturnObject jsObj = new JsReturnObject();
            // Read outside the try with the same uptobrowser fallback as addedit; menuid, parsed
            // inside the try, gives the user id.
            string roleid = c.Request["roleid"] ?? c.Request["uptobrowser"];
            string username = c.Request["username"] ?? c.Request["uptobrowser"];
            try
            {
                int webuserid = int.Parse(c.Request["menuid"]);

                // upd18 receives the user id, user name and role id in the servername, name and
                // password parameters.
                DB.ExecuteNonQuery("upd18",
                    DB.NewDBParameter("servername", webuserid),
                    DB.NewDBParameter("name", username),
                    DB.NewDBParameter("password", roleid)
                    );

                jsObj.AddedRows.Add(new string[] { c.Request["uptobrowser"] });

            }
            catch (Exception ex)
            {
                jsObj.Error = true;
                jsObj.Emsg = ex.Message;
                jsObj.AddedRows.Add(new string[] { c.Request["newname"] });
            }

            p.Response.Write(jsObj.GetJson());
        }

        private static void setOption(Page p, HttpContext c)
        {
            string name = c.Request["name"];
            int value = 0;
            string sql = string.Empty;
            // Only the first present of option1, option2 and option3 is applied, each choosing its
            // own statement. The flag is 1 only for the exact text true.
            if (c.Request["option1"] != null)
            {
                sql = "upd19";
                value = c.Request["option1"] == "true" ? 1 : 0;
            }
            else if (c.Request["option2"] != null)
            {
                sql = "upd20";
                value = c.Request["option2"] == "true" ? 1 : 0;
            }
            else if (c.Request["option3"] != null)
            {
                sql = "upd21";
                value = c.Request["option3"] == "true" ? 1 : 0;
            }
            try
            {
                DB.ExecuteNonQuery(sql,
                    DB.NewDBParameter("servername", value),
                    DB.NewDBParameter("name", name)
                    );

            }
            catch (Exception ex)
            {
                p.Response.StatusCode = 500;
                p.Response.Write(ex.Message);
            }
        }

        private static void insertWebUser()
        {
            // Takes the page and context itself, since the dispatcher calls it without arguments.
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext c = HttpContext.Current;
            JsReturnObject jsObj = new JsReturnObject();
            try
            {
                string roleid = c.Request["roleid"];
                string username = c.Request["username"];

                int newuserid;
                string[] addthis;
                string sql = "upd_webuser";
                // ExecuteInsert returns the new user's id through newuserid, which becomes the
                // first cell of the echoed row, followed by the user name and role id.
                DB.ExecuteInsert(sql, out newuserid,
                    DB.NewDBParameter("servername", username),
                    DB.NewDBParameter("name", roleid));
                addthis = new string[] { newuserid.ToString(), username, roleid };
                jsObj.AddedRows.Add(addthis);


            }
            catch (Exception ex)
            {
                jsObj.Error = true;
                jsObj.Emsg = ex.Message;
                jsObj.AddedRows.Add(new string[] { c.Request["newname"] });

            }

            p.Response.Write(jsObj.GetJson());
        }

        /// <summary>
        /// Turns a 0 or 1 flag into the checked attribute for the check box markup built in
        /// remedit; any value other than 1 gives no attribute.
        /// </summary>
        private static string ChkBoxAux(int boolval)
        {
            if (boolval == 1)
            {
                return "checked";
            }
            else
            {
                return string.Empty;
            }
        }

    }
}
