/*
 * Edits a stored credential. On a first request with an ID in the query string, it fills the form
 * from the credential row, showing a placeholder instead of the password plus an icon and label
 * for the credential type. On postback it updates the name and login, and the password only when
 * both password boxes hold the same new value, then echoes the posted form as JSON.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace GARTATRO.CF
{
    public static class EditCredentials
    {
        public static void Load(ref HtmlInputText name, ref HtmlInputText login, ref HtmlGenericControl lblType, ref HtmlInputHidden txtCredID, ref HtmlInputText password1, ref HtmlInputText password2, ref HtmlImage credImage)
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            if (!page.IsPostBack)
            {
                // Without an ID the form is left empty.
                if (context.Request.QueryString[jKey.ID] != null)
                {
                    string id = context.Request.QueryString[jKey.ID];

                    string sql = Sql.Credentials.Credential;

                    DataTable dt = DB.ExecuteDataset(sql, new object[] { 
                        DB.NewDBParameter("@credID" , id)});

                    // Needs the query to return a row for that id.
                    name.Value = dt.Rows[0][jKey.name].ToString();
                    login.Value = dt.Rows[0][jKey.login].ToString();

                    lblType.InnerText = AppKey.LabelType;
                    txtCredID.Value = id;

                    // The password boxes get the AppKey.Bullets placeholder, which the postback
                    // branch treats as "keep the current password".
                    password1.Value = AppKey.Bullets;
                    password1.Attributes[AppKey.Attributes] = AddsKey.False;

                    password2.Value = AppKey.Bullets;
                    password2.Attributes[AppKey.Attributes] = AddsKey.False;

                    // The type column must be a boxed int. Types 1 to 4 choose an icon and label;
                    // any other value keeps AppKey.LabelType and leaves the image as it was.
                    switch ((int)dt.Rows[0][jKey.credentialtype])
                    {
                        case 1:
                            credImage.Src = LS.General.PathPrefix()+AppKey.SshUnix;
                            lblType.InnerText = AppKey.SshUnixLabel;
                            break;
                        case 2:
                            credImage.Src = LS.General.PathPrefix()+AppKey.SshNetwork;
                            lblType.InnerText = AppKey.SshNetworkLabel;
                            break;
                        case 3:
                            credImage.Src = LS.General.PathPrefix()+AppKey.Snmp;
                            lblType.InnerText = AppKey.SnmpLabel;
                            break;
                        case 4:
                            credImage.Src = LS.General.PathPrefix()+AppKey.WmiWindows;
                            lblType.InnerText = AppKey.WmiLabel;
                            break;
                    }
                }
            }
            else
            {
                try
                {
                    
                    // A missing or non-numeric id makes int.Parse throw, which ends up in the
                    // catch below.
                    int id = int.Parse(context.Request.Form["txtCredID"]);
                    string credName = context.Request.Form["txtName"];
                    string credLogin = context.Request.Form["txtLogin"];

                    // If either box still holds the placeholder, only the name and login are
                    // updated.
                    if (context.Request.Form["txtPassword1"] == AppKey.Bullets || context.Request.Form["txtPassword2"] == AppKey.Bullets)
                    {
                        string sqlQry = Sql.Credentials.UpdateChangeCredsWithNoPass;

                        DB.ExecuteDataset(sqlQry, new object[]{DB.NewDBParameter("@ID", id), 
                            DB.NewDBParameter("@name", credName), 
                            DB.NewDBParameter("@login", credLogin)});
                    }
                    else
                    {
                        // When the two passwords differ, the update is skipped, but the form is
                        // still echoed below.
                        if (context.Request.Form["txtPassword1"] == context.Request.Form["txtPassword2"])
                        {
                            string passsqlqry = Sql.Credentials.UpdateChangeCreds;
                             
                            string temp_password = string.Empty;

                            // An empty password is stored as an empty string with passwordchanged
                            // 1; a non-empty one is encrypted and sent with passwordchanged 0.
                            int passwordchanged = 1;
                            
                            if (context.Request.Form["txtPassword1"] != string.Empty)
                            {
                                passwordchanged = 0;
                                temp_password = Password.Encrypt(context.Request.Form["txtPassword1"]);
                            }

                            DB.ExecuteDataset(passsqlqry, new object[]{DB.NewDBParameter("@ID", 
                            id), 
                            DB.NewDBParameter("@name", credName), 
                            DB.NewDBParameter("@login", credLogin), 
                            DB.NewDBParameter("@password",
                            temp_password), 
                            DB.NewDBParameter("@passwordchanged", 
                            passwordchanged)});
                        }
                    }

                    var postDataDictionary = context.Request.Form.AllKeys.ToDictionary(k => k, k => context.Request.Form[k]);

                    // Clears any buffered page output so the body holds only the JSON of every
                    // posted field, keyed by field name.
                    context.Response.Clear();
                    context.Response.Write(JSONHelper.ToJSON(postDataDictionary));
                    
                }
                catch (Exception ex)
                {
                    // Writes the error marker, then throws a new exception whose message is the
                    // full text of the original, stack trace included.
                    context.Response.Write(AppKey.Error);
                    throw new Exception(ex.ToString());
                }
            }
        }
    }
}
