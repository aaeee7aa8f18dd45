/*
 * Loads and saves the settings of one scan server for a web form. Load fetches every server row
 * and picks the server to work on, from the request or else the first row. On postback it writes
 * the posted form values to the serverconfig table; on a first request it fills the form controls
 * from the stored row. The chosen server key and the server list reach the caller through ref
 * parameters. Both helpers read the live HttpContext and find controls through the same two-level
 * master page path, so they work only inside a page request built on that layout.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace GARTATRO.CF
{
    public static class DatabaseServer
    {
        /// <summary>
        /// Order matters: the server list must load and scanserver must be settled before either
        /// helper runs, because the first-request branch looks up its row by that key. The
        /// servername argument is written only on postback; on a first request it keeps the
        /// caller's value.
        /// </summary>
        public static void Load(ref string servername, ref string scanserver, ref DataTable servers)
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            // An empty or missing result stops the whole load with an exception below instead of
            // leaving the page with nothing to select.
            servers = DB.ExecuteDataset(Sql.Server.Servers);
            // Null means the request named no server; a posted value is used as it stands.
            scanserver = context.Request[Akey.SCANSERVER];

            if (servers == null || servers.Rows.Count == 0)
            {
                throw new ArgumentNullException("No servers in database");
            }

            // Falls back to the first row's name: with rows A and B and no request value, the page
            // works on A.
            if (scanserver == null)
            {
                scanserver = servers.Rows[0][jKey.name].ToString();
            }

            // On postback the posted values are saved; otherwise the stored values are shown.
            // LoadNotPostBack receives scanserver as its key, so the row it shows is the selected
            // server.
            if (page.IsPostBack)
            {
                LoadPostback(ref servername, ref scanserver);
            }
            else
            {
                LoadNotPostBack(ref scanserver);
            }

            // The application flag must be stored as a Boolean. The two database-load text boxes
            // stay visible only for a cloud database; otherwise their CSS class hides them.
            if (!(Boolean)HttpContext.Current.Application[AppKey.isCloudDatabase])
            {
                // Walks up two nested master pages, then into the Akey.Content control and the
                // placeholder with the same id inside it, where the form's controls live.
                ContentPlaceHolder cph = page.Master.Master.FindControl(Akey.Content).FindControl(Akey.Content) as
                    System.Web.UI.WebControls.ContentPlaceHolder;
                TextBox cbone = (TextBox)cph.FindControl(Akey.LoadDBOne);
                TextBox cbtwo = (TextBox)cph.FindControl(Akey.LoadDBTwo);

                cbone.CssClass = Akey.Hidden;
                cbtwo.CssClass = Akey.Hidden;
            }

        }
        /// <summary>
        /// Builds one parameterised UPDATE for the server whose id is posted in the Akey.Name field
        /// and runs it. Any exception is caught and reported as an HTTP 500 carrying the message,
        /// without rethrowing, so Load still goes on to its last step.
        /// </summary>
        private static void LoadPostback(ref string servername, ref string scanserver)
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            try
            {
                // Browsers leave unchecked checkboxes out of a post, so the field is null and does
                // not equal AppKey.isChecked. Each flag is therefore 1 only when its box was
                // ticked, and 0 when it was unticked or absent.
                int reset = context.Request[Akey.ResetPic] == AppKey.isChecked ? 1 : 0;
                int err = context.Request[Akey.ErrorPic] == AppKey.isChecked ? 1 : 0;
                int info = context.Request[Akey.InfoPic] == AppKey.isChecked ? 1 : 0;
                int debug = context.Request[Akey.DebugPic] == AppKey.isChecked ? 1 : 0;
                int nscan = context.Request[Akey.NetworkPic] == AppKey.isChecked ? 1 : 0;
                int dscan = context.Request[Akey.DetailsPic] == AppKey.isChecked ? 1 : 0;
                String uname = context.Request[Akey.UserName];
                String domain = context.Request[Akey.Domain];
                String ldaSrv = context.Request[Akey.LdaSrv];
                String ldaDir = context.Request[Akey.LdaDir];
                String ldaUsr = context.Request[Akey.LdaUsr];
                String ldaPwd = context.Request[Akey.LdaPwd];
                int ldaAp = context.Request[Akey.LdaCheck] == AppKey.isChecked ? 1 : 0;
                int ldaLp = context.Request[Akey.LdaLdaps] == AppKey.isChecked ? 1 : 0;
                int ldaNp = context.Request[Akey.chkWins] == AppKey.isChecked ? 1 : 0;
                int scansabs = context.Request[Akey.scan_absent] == AppKey.isChecked ? 1 : 0;
                int delete = context.Request[Akey.delete_inactivecomptrigger] == AppKey.isChecked ? 1 : 0;
                int agentlog = context.Request[Akey.chkagentlog] == AppKey.isChecked ? 1 : 0;
                int agentupdate = context.Request[Akey.chkagentupdate] == AppKey.isChecked ? 1 : 0;
                int agentremove = context.Request[Akey.chkagentremove] == AppKey.isChecked ? 1 : 0;
                int wmi = context.Request[Akey.chkwmi] == AppKey.isChecked ? 1 : 0;
                int ssh = context.Request[Akey.chkssh] == AppKey.isChecked ? 1 : 0;
                 // Writes straight to the caller's ref argument, so the posted id is returned even
                 // if a later step fails. It is also the @ID that selects the row to update.
                 servername = context.Request[Akey.Name];
                String instance = context.Request[Akey.txt_sqlinstance];
                String showwarn = context.Request[Akey.show_warning];
                String description = context.Request[Akey.txt_description];
                int agentscan = context.Request[Akey.chkevery] == AppKey.isChecked ? 1 : 0;
                int agent = context.Request[Akey.chkagentscan] == AppKey.isChecked ? 1 : 0;
                int agent_days = 0;
                // A missing or non-numeric value leaves agent_days at 0 instead of throwing.
                int.TryParse(context.Request[Akey.AgentDays], out agent_days);

                // The FTP fields fall back to an empty string, so a missing field writes an empty
                // value rather than binding null.
                string ftpSite = context.Request[Akey.Ftp] ?? string.Empty;
                string ftpUser = context.Request[Akey.FtpUser] ?? string.Empty;
                string ftpPass = context.Request[Akey.FtpPass] ?? string.Empty;
                string pwChg = context.Request[Akey.FtpPwc] ?? string.Empty;
                int ftpNotify = context.Request[Akey.ftp_notify] == AppKey.isChecked ? 1 : 0;

                // The two parts make one comma-separated list that ends without a comma, because
                // each optional column below is appended with its own leading comma.
                string addqry = "reset=@Reset, error=@Error, info=@Info, debug=@Debug, nscan=@NetworkScan, dscan=@DetailScan, uname=@UserName, domain=@Domain, ldapserver=@LdapServer, ldapdirectory=@LdapDirectory, ldapuser=@LdapUser, ldappassword=@LdapPassword, ldapauth=@LdapAuth, ldapssl=@LdapSsl, wins=@Wins, ";
                addqry += "instance=@Instance, showwarn=@ShowWarning, description=@Description, scansabs=@ScanAbsent, deleteinactive=@DeleteInactive, wmi=@Wmi, ssh=@Ssh, agentscan=@AgentScan, agent=@Agent, ftpsite=@FtpSite, ftpuser=@FtpUser, ftppwc=@FtpPwc, ftpnotify=@FtpNotify";

                // Agent days are saved only when the agent checkbox is ticked; otherwise the
                // stored value stays as it was, even though the parameter is still bound.
                if (agent == 1)
                {
                    addqry += ", agent_days=@AgentDays";
                }

                // The three agent options are saved only when agentscan is set, so unticking it
                // leaves their stored values untouched.
                if (agentscan == 1)
                {
                    addqry += ", agentlog=@AgentLog, agentupdate=@AgentUpdate, agentremove=@AgentRemove";
                }

                // The first-request form shows AppKey.Bullets in the FTP password box. When that
                // placeholder comes back unchanged, the column is left out of the SET clause and
                // the stored password is kept.
                if (ftpPass != AppKey.Bullets)
                {
                    addqry += ", ftppass=@FtpPass";
                }

                // An empty password is written as an empty string; any other new value is
                // encrypted before it is bound.
                if (ftpPass != string.Empty && ftpPass != AppKey.Bullets)
                {
                    ftpPass = Password.Encrypt(ftpPass);
                }

                // Only the column list is built from fixed text; every value travels as a
                // parameter.
                string sql = "update serverconfig set " + addqry + " where id=@ID;";

                // Parameters are matched by name, so their order here does not matter. The list is
                // always complete, so it also covers placeholders that the SET clause may leave
                // out.
                object[] parameters = new object[] {
                   DB.NewDBParameter("@ID", servername), 
                   DB.NewDBParameter("@Reset", reset),
                   DB.NewDBParameter("@Error", err),
                   DB.NewDBParameter("@Info", info),
                   DB.NewDBParameter("@LdapSsl", ldaLp),
                   DB.NewDBParameter("@LdapAuth", ldaAp),
                   DB.NewDBParameter("@Debug", debug),
                   DB.NewDBParameter("@NetworkScan", nscan),
                   DB.NewDBParameter("@DetailScan", dscan),
                   DB.NewDBParameter("@UserName", uname),
                   DB.NewDBParameter("@Domain", domain),
                   DB.NewDBParameter("@LdapServer", ldaSrv),
                   DB.NewDBParameter("@LdapDirectory", ldaDir),
                   DB.NewDBParameter("@LdapUser", ldaUsr),
                   DB.NewDBParameter("@LdapPassword", ldaPwd),
                   DB.NewDBParameter("@Wins", ldaNp),
                   DB.NewDBParameter("@ScanAbsent", scansabs),
                   DB.NewDBParameter("@DeleteInactive", delete),
                   DB.NewDBParameter("@AgentLog", agentlog),
                   DB.NewDBParameter("@Instance", instance),
                   DB.NewDBParameter("@ShowWarning", showwarn),
                   DB.NewDBParameter("@Description", description),
                   DB.NewDBParameter("@AgentUpdate", agentupdate),
                   DB.NewDBParameter("@AgentRemove", agentremove),
                   DB.NewDBParameter("@Wmi", wmi),
                   DB.NewDBParameter("@Ssh", ssh),
                   DB.NewDBParameter("@AgentScan", agentscan),
                   DB.NewDBParameter("@Agent", agent),
                   DB.NewDBParameter("@AgentDays", agent_days),
                   DB.NewDBParameter("@FtpSite", ftpSite),
                   DB.NewDBParameter("@FtpUser", ftpUser),
                   DB.NewDBParameter("@FtpPass", ftpPass),
                   DB.NewDBParameter("@FtpPwc", pwChg),
                   DB.NewDBParameter("@FtpNotify", ftpNotify)};

                // Updates the row whose id equals the posted name; if no row matches, no row
                // changes.
                DB.ExecuteNonQuery(sql, parameters);

                DB.ExecuteDataset(Sql.Preferences.SelectEvtLogPullDate); 
            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 500;
                context.Response.Write(ex.Message);
            }

        }
        /// <summary>
        /// Fills the form from the stored row for the given key, which Load passes as scanserver.
        /// The query must return at least one row, because every control reads Rows[0].
        /// </summary>
        private static void LoadNotPostBack(ref string servername)
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            String addqry = Sql.Server.Server;

            DataTable server = DB.ExecuteDataset(addqry, new object[]{DB.NewDBParameter("@ID", 
            servername)});

            // Every control below is cast to an exact type and must exist in the placeholder.
            // Checkbox columns go through Boolean.Parse on their text, so they must render as True
            // or False; a bit column does, while 1 or 0 would throw FormatException. The FTP
            // password box gets AppKey.Bullets instead of the stored password, and LoadPostback
            // reads that placeholder as "keep the current password".
            ContentPlaceHolder cph = page.Master.Master.FindControl(Akey.Content).FindControl(Akey.Content) as
            System.Web.UI.WebControls.ContentPlaceHolder;

            ((TextBox)cph.FindControl(Akey.ID)).Text = server.Rows[0][Akey.ID].ToString();
            ((TextBox)cph.FindControl(Akey.Name)).Text = server.Rows[0][Akey.Name].ToString();
            ((TextBox)cph.FindControl(Akey.Domain)).Text = server.Rows[0][Akey.Domain].ToString();
            ((TextBox)cph.FindControl(Akey.LdaSrv)).Text = server.Rows[0][Akey.LdaSrv].ToString();
            ((TextBox)cph.FindControl(Akey.LdaDir)).Text = server.Rows[0][Akey.LdaDir].ToString();
            ((TextBox)cph.FindControl(Akey.LdaUsr)).Text = server.Rows[0][Akey.LdaUsr].ToString();

            ((CheckBox)cph.FindControl(Akey.ResetPic)).Checked = Boolean.Parse(server.Rows[0][Akey.ResetPic].ToString());
            ((CheckBox)cph.FindControl(Akey.DetailsPic)).Checked = Boolean.Parse(server.Rows[0][Akey.DetailsPic].ToString());
            ((CheckBox)cph.FindControl(Akey.ErrorPic)).Checked = Boolean.Parse(server.Rows[0][Akey.ErrorPic].ToString());
            ((CheckBox)cph.FindControl(Akey.InfoPic)).Checked = Boolean.Parse(server.Rows[0][Akey.InfoPic].ToString());
            ((CheckBox)cph.FindControl(Akey.NetworkPic)).Checked = Boolean.Parse(server.Rows[0][Akey.NetworkPic].ToString());
            ((CheckBox)cph.FindControl(Akey.DebugPic)).Checked = Boolean.Parse(server.Rows[0][Akey.DebugPic].ToString());
            ((CheckBox)cph.FindControl(Akey.LdaCheck)).Checked = Boolean.Parse(server.Rows[0][Akey.LdaCheck].ToString());
            ((CheckBox)cph.FindControl(Akey.LdaLdaps)).Checked = Boolean.Parse(server.Rows[0][Akey.LdaLdaps].ToString());
            ((CheckBox)cph.FindControl(Akey.chkWins)).Checked = Boolean.Parse(server.Rows[0][jKey.wins].ToString());
            ((TextBox)cph.FindControl(Akey.txt_sqlinstance)).Text = server.Rows[0][jKey.sqlinstance].ToString();
            ((CheckBox)cph.FindControl(Akey.show_warning)).Checked = Boolean.Parse(server.Rows[0][jKey.showwarning].ToString());
            ((CheckBox)cph.FindControl(Akey.scan_absent)).Checked = Boolean.Parse(server.Rows[0][jKey.scanabsent].ToString());
            ((CheckBox)cph.FindControl(Akey.delete_inactivecomptrigger)).Checked = Boolean.Parse(server.Rows[0][Akey.delete_inactivecomptrigger].ToString());
            ((CheckBox)cph.FindControl(Akey.chkevery)).Checked = Boolean.Parse(server.Rows[0][Akey.chkevery].ToString());
            ((CheckBox)cph.FindControl(Akey.chkagentscan)).Checked = Boolean.Parse(server.Rows[0][Akey.chkagentscan].ToString());
            ((CheckBox)cph.FindControl(Akey.NetworkPic)).Checked = Boolean.Parse(server.Rows[0][Akey.NetworkPic].ToString());
            ((CheckBox)cph.FindControl(Akey.InfoPic)).Checked = Boolean.Parse(server.Rows[0][Akey.InfoPic].ToString());
            ((CheckBox)cph.FindControl(Akey.chkagentlog)).Checked = Boolean.Parse(server.Rows[0][Akey.chkagentlog].ToString());
            ((CheckBox)cph.FindControl(Akey.chkagentupdate)).Checked = Boolean.Parse(server.Rows[0][Akey.chkagentupdate].ToString());
            ((CheckBox)cph.FindControl(Akey.chkagentremove)).Checked = Boolean.Parse(server.Rows[0][Akey.chkagentremove].ToString());
            ((CheckBox)cph.FindControl(Akey.ftp_notify)).Checked = Boolean.Parse(server.Rows[0][Akey.ftp_notify].ToString());
            ((TextBox)cph.FindControl(Akey.AgentDays)).Text = server.Rows[0][Akey.AgentDays].ToString();
            ((TextBox)cph.FindControl(Akey.LoadDBTwo)).Text = server.Rows[0][Akey.LoadDBTwo].ToString();
            ((TextBox)cph.FindControl(Akey.LoadDBOne)).Text = server.Rows[0][Akey.LoadDBOne].ToString();

            ((TextBox)cph.FindControl(Akey.Ftp)).Text = server.Rows[0][Akey.Ftp].ToString();
            ((TextBox)cph.FindControl(Akey.FtpUser)).Text = server.Rows[0][Akey.FtpUser].ToString();
            ((TextBox)cph.FindControl(Akey.FtpPass)).Text = AppKey.Bullets;
            ((TextBox)cph.FindControl(Akey.FtpPwc)).Text = server.Rows[0][Akey.FtpPwc].ToString();

            string sqlString = Sql.Server.Query;

            // The cast needs the scalar to come back as a boxed int; any other numeric type throws
            // InvalidCastException, and null throws NullReferenceException.
            int count = (int)DB.ExecuteScalar(sqlString, new object[] {
                DB.NewDBParameter("@Server", servername)
            });

            // Any nonzero count disables the agent-scan checkbox on this form; with zero it stays
            // editable.
            if(count != 0){
                ((CheckBox)cph.FindControl(Akey.chkagentscan)).Enabled = false;
            }
        }

    }
}
