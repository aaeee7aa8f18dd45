/*
 * Runs the setup wizard page: it reads the server's name, domain names, domain flag and default IP
 * range from the first row returned by LsInfo, and hands them back to the caller through the ref
 * parameters on every call. On the first request it only fills the form with those defaults and
 * the user's current date format. On a postback it reads the posted credentials, IP range and
 * options, and saves them through a fixed sequence of stored procedures. It then stores the chosen
 * date format for the user in the database and the session, and ends with LsWizardEnd. Failures in
 * the credential steps and in adding the IP range are rethrown with fixed messages, which stops
 * all later steps; some domain and job steps ignore their errors.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using ActiveDatabaseSoftware.ActiveQueryBuilder.Web.Server;
using System.DirectoryServices;
using log4net;

namespace LS.WS
{
    /// <summary>
    /// Holds no state of its own; anything that must outlive a call is returned to the page through
    /// the ref parameters.
    /// </summary>
    public static class Wizard
    {
        #region Methods
        public static void Load(object sender, EventArgs e, ref string ServerName, ref string DNSDomainName, ref string NetbiosName, ref bool IsDomain,
            TextBox IPstart, TextBox IPend, Label lblscanningmethod, Label lblDomain, CheckBox ScanSSH,
            CheckBox ScanIP, CheckBox ScanVMware, CheckBox ScanDom, CheckBox ScanUsers, CheckBox doUpdate, CheckBox enablewarranty)
        {
            // The cast assumes the current request is served by a Page; any other handler makes it
            // throw InvalidCastException.
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext c = HttpContext.Current;

            // Only row 0 is read, so an empty result throws on Rows[0], and a DBNull isdomain
            // makes the bool cast at the IsDomain line throw.
            DataTable t = DB.ExecuteDataset("EXECUTE LsInfo 1", new object[0]);

            ServerName = t.Rows[0]["servername"].ToString();
            DNSDomainName = t.Rows[0]["dnsdomainname"].ToString();
            NetbiosName = t.Rows[0]["netbiosname"].ToString();
            IsDomain = (bool)t.Rows[0]["isdomain"];
            string iPRangeMin = t.Rows[0]["IPRange_min"].ToString();
            string iPRangeMax = t.Rows[0]["IPRange_max"].ToString();

            // Defaults are written only on the first request, so a postback does not overwrite
            // what the user typed.
            if (!page.IsPostBack)
            {
                IPstart.Text = iPRangeMin;
                IPend.Text = iPRangeMax;
                if (IsDomain)
                {
                    lblscanningmethod.Text = "Scan devices based on current domain";
                    lblDomain.Text = "Logon information for " + DNSDomainName + " must possess the rights to query the domain.";
                }
                else
                {
                    lblscanningmethod.Text = "Scan devices based on IP range";
                    lblDomain.Text = "Domain information unavailable";
                }

                // FindControl searches the page's own naming container; if the control is not
                // found it returns null, and setting SelectedValue then throws
                // NullReferenceException.
                var ddlDateFormat = (DropDownList)page.FindControl("ddlDateFormat");

                // This is the reverse of the mapping in the dateformat region, e.g. "yyyy-MM-dd"
                // selects "ISO"; a format not listed here leaves the dropdown's default selection.
                switch (User.Current().DateFormat)
                {
                    case "dd/MM/yyyy":
                        ddlDateFormat.SelectedValue = "European";
                        break;
                    case "MM/dd/yyyy":
                        ddlDateFormat.SelectedValue = "American";
                        break;
                    case "yyyy-MM-dd":
                        ddlDateFormat.SelectedValue = "ISO";
                        break;
                }
            }
            else
            {
                #region getwindowscreds
                // Values are read from the raw request by field name, not from server controls, so
                // these keys must match the posted form field names.
                string WindowsUsername = c.Request["WindowsUsername"];
                string WindowsPassword = string.Empty;
                // A blank password stays an empty string and is stored without going through
                // Password.Encrypt; the domain on the next line is passed through Encrypt whether
                // or not it is blank.
                if (c.Request["WindowsPassword"] != string.Empty)
                {
                    WindowsPassword = Password.Encrypt(c.Request["WindowsPassword"]);
                }
                string WindowsDomain = Password.Encrypt(c.Request["WindowsDomain"]);
                #endregion

                #region getsshcreds
                bool useSSH = ScanSSH.Checked;
                string SSHusername = c.Request["SSHusername"];
                string SSHpassword = string.Empty;
                // A missing field and an empty field both leave the stored SSH password as an
                // empty string.
                if (c.Request["SSHpassword"] != string.Empty && c.Request["SSHpassword"] != null)
                {
                    SSHpassword = Password.Encrypt(c.Request["SSHpassword"]);
                }
                #endregion

                #region getvmwarecreds
                var useVMware = ScanVMware.Checked;
                string VMwareUsername = c.Request["VMwareusername"];
                string VMwarepassword = string.Empty;

                if (c.Request["VMwarepassword"] != string.Empty && c.Request["VMwarepassword"] != null)
                {
                    VMwarepassword = Password.Encrypt(c.Request["VMwarepassword"]);
                }
                #endregion

                #region getiprange
                string IPRangeStart = c.Request["IPstart"];
                string IPRangeEnd = c.Request["IPend"];
                #endregion

                #region credentials
                #region windows
                // The Windows credentials are saved whichever scan options are checked; a database
                // error is replaced by a fixed message and aborts every later step.
                try
                {
                    DB.ExecuteDataset("EXECUTE LsLogin @_username, @_password, @_domain",
                        DB.NewDBParameter("_username", WindowsUsername),
                        DB.NewDBParameter("_password", WindowsPassword),
                        DB.NewDBParameter("_domain", WindowsDomain));
                }
                catch (Exception)
                {
                    throw new Exception("Error adding scan credentials.");
                }

                #endregion

                #region ssh   
                // SSH credentials are saved only when SSH scanning is ticked, so unticking it
                // leaves the posted SSH fields unused.
                if (useSSH) //use SSH scanning
                {
                    try
                    {
                        DB.ExecuteDataset("EXECUTE LsLoginSSH @_username, @_password",
                            DB.NewDBParameter("_username", SSHusername),
                            DB.NewDBParameter("_password", SSHpassword));
                    }
                    catch (Exception)
                    {
                        throw new Exception("Error adding SSH credentials.");
                    }
                }
                #endregion

                #region vmware
                //VMware
                if (useVMware)
                {
                    try
                    {
                        DB.ExecuteDataset("EXECUTE LsLoginVMware @_username, @_password",
                            DB.NewDBParameter("_username", VMwareUsername),
                            DB.NewDBParameter("_password", VMwarepassword));
                    }
                    catch (Exception)
                    {
                        throw new Exception("Error adding VMware credentials.");
                    }
                }
                #endregion
                #endregion

                #region users
                // Users are imported only for domain installs; ServerName is passed as the domain,
                // and the LDAP string comes from the DNS name through General.ConvertDNSToADSI.
                if ((IsDomain && ScanUsers.Checked))
                {

                    DB.ExecuteDataset("EXECUTE LsUserAdd @_domain, " +
                                 "@_ldapstring, " +
                                 "@_ldapserver",
                        DB.NewDBParameter("_domain", ServerName),
                        DB.NewDBParameter("_ldapstring", General.ConvertDNSToADSI(DNSDomainName)),
                        DB.NewDBParameter("_ldapserver", NetbiosName));
                }
                #endregion

                #region domain

                // IsDomain 'Scan Domain'
                if (ScanDom.Checked)
                {
                    if (IsDomain) //Is a domain..then query DC's and others
                    {
                        // An error while registering the domain is swallowed, so LsDomainJob on
                        // the following call still runs, and its own errors propagate.
                        try
                        {
                            DB.ExecuteDataset("EXECUTE LsDomainLsActive @_servername, @_username, @_password",
                            DB.NewDBParameter("_servername", ServerName),
                            DB.NewDBParameter("_username", DNSDomainName),
                            DB.NewDBParameter("_password", NetbiosName));
                        }
                        catch (Exception)
                        {
                        }

                        DB.ExecuteNonQuery("EXECUTE LsDomainJob @_servername", DB.NewDBParameter("_servername", ServerName));
                    }

                }
                // Is not a domain.. then add btw NT to query list
                if (ScanDom.Checked && !IsDomain)
                {
                    // Handles installs that are not on a domain; exceptions from both calls in
                    // this block are ignored.
                    try
                    {
                        DB.ExecuteDataset("EXECUTE LsDomainAddsBTWNT @_servername, @_username",
                        DB.NewDBParameter("_servername", ServerName),
                        DB.NewDBParameter("_username", NetbiosName));

                        DB.ExecuteNonQuery("EXECUTE LsDomainJobBTWNT @_servername", DB.NewDBParameter("_servername", ServerName));
                    }
                    catch (Exception)
                    {
                    }

                    DB.ExecuteNonQuery("EXECUTE LsDomainJobBTWNT @_servername", DB.NewDBParameter("_servername", ServerName));
                }
                #endregion

                #region ip range
                //IP-Range
                if (ScanIP.Checked)
                {
                    // The range start and end are the raw posted text, passed in the parameters
                    // named _username and _password.
                    try
                    {
                        DB.ExecuteDataset("EXECUTE LsIpRangeAdd @_servername, " +
                        "@_username, " +
                        "@_password",
                        DB.NewDBParameter("_servername", ServerName),
                        DB.NewDBParameter("_username", IPRangeStart),
                        DB.NewDBParameter("_password", IPRangeEnd));
                    }
                    catch (Exception)
                    {
                        throw new Exception("Error adding IP range.");
                    }

                    // Unlike the range insert above, a failure to create the job is ignored;
                    // LsIpRangeAddJobJob still runs afterwards, and its errors propagate.
                    try
                    {
                        DB.ExecuteDataset("EXECUTE LsIpRangeAddJob @_servername, " +
                            "@_username, " +
                            "@_password",
                            DB.NewDBParameter("_servername", ServerName),
                            DB.NewDBParameter("_username", IPRangeStart),
                            DB.NewDBParameter("_password", IPRangeEnd));
                    }
                    catch (Exception) { }

                    DB.ExecuteDataset("EXECUTE LsIpRangeAddJobJob @_servername",
                        DB.NewDBParameter("_servername", ServerName));
                }
                #endregion

                #region update
                // The database update runs only when the user ticks the option.
                if (doUpdate.Checked)
                {
                    DB.ExecuteDataset("EXECUTE LSDatabaseUpdate", new object[0]);
                }
                #endregion

                #region state
                // Runs on every postback, whichever options were chosen.
                DB.ExecuteDataset("EXECUTE LsStateUpdateSetup", new object[0]);
                #endregion

                #region warranty
                // The checkbox state is passed as a bool parameter, so unticking it also sends a
                // value.
                DB.ExecuteDataset("EXECUTE LsSetWarranty @_servername, @_enablewarranty",
                    DB.NewDBParameter("_servername", ServerName),
                    DB.NewDBParameter("_enablewarranty", enablewarranty.Checked));
                #endregion

                #region dateformat
                // Turns the posted dropdown label into a .NET format string, e.g. "European"
                // becomes "dd/MM/yyyy"; any other value, null included, falls through the default
                // case unchanged and is stored as it stands.
                string dateFormat = c.Request["ddlDateFormat"];

                switch (dateFormat)
                {
                    case "European":
                        dateFormat = "dd/MM/yyyy";
                        break;
                    case "American":
                        dateFormat = "MM/dd/yyyy";
                        break;
                    case "ISO":
                        dateFormat = "yyyy-MM-dd";
                        break;
                    default:
                        break;
                }

                // The cached user object is changed first, then the props row keyed by PageID is
                // updated, and the object is written back to the session so later requests use the
                // new format.
                WebUser user = User.Current();
			    user.DateFormat = dateFormat;

                DB.ExecuteNonQuery("UPDATE props SET datevaluel=@_dateformat WHERE username =@_userid",
                     DB.NewDBParameter("_dateformat", dateFormat),
                     DB.NewDBParameter("_userid", user.PageID));

                c.Session["aspnet.user.current"] = user;

                #endregion

                #region Finish
                // Reached only when no earlier step has thrown, so the wizard is marked as
                // finished only after every setting above has been saved.
                DB.ExecuteDataset("EXECUTE LsWizardEnd", new object[0]);
                #endregion
            }
        }
        #endregion
    }
}
