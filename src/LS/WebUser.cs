/*
 * Builds the per-request picture of the signed-in user and answers the role and preference
 * questions that pages ask about them. The constructor reads the login from the current HTTP
 * identity, looks up a display name, and counts scheduled reports. It then calls LoadDateFormat
 * and RefreshRoles in that order. On a user's first visit, LoadDateFormat seeds a full set of
 * default dashboard preference rows. The ad-bar flag lives in the session under "Bar", shared by
 * the constructor, Showbar and DisableBar. Role checks read the _webRoles list that RefreshRoles
 * fills from Windows group membership and the sys_webRoles table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Security.Principal;
using System.Web;
using System.Web.SessionState;

namespace LS
{
public class WebUser
{
	#region variables

	//Public variables
	public string Displayname = string.Empty;
	public ArrayList Groups;
	public bool IsAnonymous;
	public bool IsAuthenticated;
	/// <summary>
	/// Stays 1 unless LoadDateFormat replaces it, either with the stored Pageid or with the id
	/// returned when a new preferences row is inserted.
	/// </summary>
	public int PageID = 1;
	public string UserDomain;
	public string UserName;

	//Private variables
	readonly List<WebRole> _webRoles = new List<WebRole>();
	readonly ArrayList _windowsGroups = new ArrayList();
	/// <summary>
	/// An empty string means "not loaded yet"; the DateFormat getter fills it on first read, and
	/// LoadDateFormat fills it directly for new users.
	/// </summary>
	string _dateFormat = string.Empty;
	/// <summary>
	/// Holds the number of Sys_ScheduledReports rows whose Status is 1 or 2, counted once when the
	/// object is built.
	/// </summary>
	public int refreshreporttotal;
	License _license;

    #endregion

    #region "Constructor"

    /// <summary>
    /// Order matters here: UserDomain and UserName must be set before LoadDateFormat and
    /// RefreshRoles, because both use WindowsName or the HTTP identity.
    /// </summary>
    public WebUser()
    {
        License = new License();

        if (HttpContext.Current.User.Identity.IsAuthenticated)
        {
            IsAnonymous = false;
            IsAuthenticated = true;
            string CurrentLogin = HttpContext.Current.User.Identity.Name;
            // Expects the login in DOMAIN\name form; "CORP\jdoe" gives UserDomain "CORP" and
            // UserName "jdoe".
            string[] wName = CurrentLogin.Split('\\');
            UserDomain = wName[0];
            UserName = wName[1];
            // If the lookup returns no row, or a row with a blank DisplayName, the display name
            // falls back to DOMAIN\name.
            DataTable dt = DB.ExecuteDataset("zpClientsGetDisplayname", DB.NewDBParameter("UserID", UserName), DB.NewDBParameter("userDomain", UserDomain));
            if (dt.Rows.Count > 0)
            {
                Displayname = dt.Rows[0]["DisplayName"].ToString().Trim();
                if (Displayname == string.Empty)
                {
                    Displayname = UserDomain + @"\" + UserName;
                }
            }
            else
            {
                Displayname = UserDomain + @"\" + UserName;
            }
            dt = null;
        }
        else
        {
            IsAnonymous = true;
            IsAuthenticated = false;
            UserDomain = "Anonymous";
            UserName = "Anonymous";
            Displayname = "Anonymous";
        }

        // The (int) cast relies on COUNT(*) coming back as an Int32.
        refreshreporttotal = (int)DB.ExecuteScalar("SELECT COUNT(*) FROM Sys_ScheduledReports WHERE (Status=1 OR Status=2)");

        // Seeds the bar flag only when absent, so a "0" stored by DisableBar earlier in the
        // session survives later page loads that build a new WebUser.
        if (HttpContext.Current.Session["Bar"] == null)
        {
            HttpContext.Current.Session["Bar"] = "1";
        }

        LoadDateFormat();
        RefreshRoles();

    }
    #endregion

    public ArrayList WindowsGroups  {
		get { return _windowsGroups; }
	}

    public List<WebRole> WebRoles
	{
		get { return _webRoles; }
	}

	public License License
	{
		get { return _license; }
		set { _license = value; }
	}

	/// <summary>
	/// Serves as the userlogin key for uws_preferences and the prefsGetDateFormat lookup, so both
	/// must store logins in this DOMAIN\name form.
	/// </summary>
	public string WindowsName
	{
		get { return UserDomain + @"\" + UserName; }
	}

    public string DateFormat
    {
        get
        {
            // Loads lazily and caches the result; any failure, such as no preferences row making
            // Rows[0] throw, falls back to "MM/dd/yyyy".
            if (_dateFormat == string.Empty)
            {
                try
                {
                    DataTable wDT = DB.ExecuteDataset("prefsGetDateFormat", DB.NewDBParameter("UserID", WindowsName));
                    _dateFormat = wDT.Rows[0]["DateFormat"].ToString();
                    if (_dateFormat == string.Empty)
                    {
                        _dateFormat = "MM/dd/yyyy";
                    }
                }
                catch
                {
                    _dateFormat = "MM/dd/yyyy";
                }
            }
            return _dateFormat;
        }
        // Updates the cached value first, then writes to the user's existing preferences row; when
        // no row exists, the UPDATE changes nothing and only the cache holds the new value.
        set
        {
            _dateFormat = value;
            DB.ExecuteNonQuery("UPDATE uws_preferences SET dateformat = @Dateformat WHERE (userlogin = @UserID)",
                DB.NewDBParameter("Dateformat", value), DB.NewDBParameter("UserID", WindowsName));
        }
    }

	public string DateFormatTime
	{
		// With a date format of "dd/MM/yyyy" this yields "dd/MM/yyyy HH:mm", a 24-hour time.
		get { return DateFormat + " HH:mm"; }
	}

	/// <summary>
	/// The bar can only show for Freeware or Trial editions or an expired key. In those cases a
	/// session value of "1" shows it, any other value hides it, and a missing value is set to "1"
	/// and shown.
	/// </summary>
	public Boolean Showbar
	{	get
	    {
	        if (License.Edition == LicenseType.Freeware || License.Edition == LicenseType.Trial || License.Status == LicenseStatus.ExpiredKey)
	        {
	            if (HttpContext.Current.Session["Bar"] != null)
	            {
	                if (HttpContext.Current.Session["Bar"].ToString() == "1")
	                {
	                    return true;
	                }
                    return false; 
	            }
	            HttpContext.Current.Session["Bar"] = "1";
		        return true;
	        }
	        return false;
	    }
	}

	/// <summary>
	/// Hides the bar for the rest of the session, because Showbar treats any value other than "1"
	/// as hidden.
	/// </summary>
	public void DisableBar()
	{
		HttpContext.Current.Session["Bar"] = "0";
	}


    /// <summary>
    /// Despite its name, this mainly ensures the user has a preferences row. An existing user only
    /// gets PageID read. A new user gets a date format guessed from the browser language plus a
    /// whole default dashboard written to the database.
    /// </summary>
    private void LoadDateFormat()
    {
        const string commandText = "SELECT Userlogin,Pageid,dateformat,timezone,theme FROM uws_preferences WHERE (userlogin = @UserID)";
        int prefid;
        DataTable dt = DB.ExecuteDataset(commandText, DB.NewDBParameter("UserID", WindowsName));
        if (dt.Rows.Count > 0)
        {
            // The stored dateformat column is not read here; _dateFormat stays empty so the
            // DateFormat getter loads it on demand.
            PageID = Convert.ToInt32(dt.Rows[0]["Pageid"]);
        }
        else
        {
            //Since no Dateformat was found try to recognize it from the language
            try
            {

                _dateFormat = "MM/dd/yyyy";
                try
                {
                    // Uses the first browser language. With "en-US" the pattern "M/d/yyyy" gives
                    // "MM/dd/yyyy", "de-DE" ("dd.MM.yyyy") gives "dd/MM/yyyy", and "ja-JP"
                    // ("yyyy/MM/dd") gives "yyyy/MM/dd". A missing language list throws, and the
                    // catch keeps the default.
                    CultureInfo culture = CultureInfo.CreateSpecificCulture(HttpContext.Current.Request.UserLanguages[0]);
                    if (Strings.Left(culture.DateTimeFormat.ShortDatePattern, 1) == "M")
                    {
                        _dateFormat = "MM/dd/yyyy";
                    }
                    else if (Strings.Left(culture.DateTimeFormat.ShortDatePattern, 1) == "d")
                    {
                        _dateFormat = "dd/MM/yyyy";
                    }
                    else if (Strings.Left(culture.DateTimeFormat.ShortDatePattern, 1) == "y")
                    {
                        _dateFormat = "yyyy/MM/dd";
                    }
                }
                catch
                {
                    _dateFormat = "MM/dd/yyyy";
                }
                // The id returned through out becomes PageID, which keys the uws_Pages row and
                // each ExecuteInsert group below.
                DB.ExecuteInsert("INSERT INTO uws_preferences(PageID,UserLogin,DateFormat,Theme,Timezone) VALUES (0,@UserID,@Dateformat,'Glass','EST')", out prefid, DB.NewDBParameter("UserID", WindowsName), DB.NewDBParameter("Dateformat", _dateFormat));
                PageID = prefid;
            }
            catch (Exception)
            {
                throw;
            }
            int pageid;
            // The new uws_Pages id (pageid), not PageID, keys the homepage and the widget rows
            // that follow, up to the RSS reader block.
            DB.ExecuteInsert("INSERT INTO uws_Pages(IndexPageID) VALUES (@ID)", out pageid, DB.NewDBParameter("ID", PageID));
            DB.ExecuteNonQuery("INSERT INTO uws_Homepage(PageID) VALUES (@prefid)", DB.NewDBParameter("prefid", pageid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref(tileinterval, prefID,Values1) VALUES (30,@prefid,0)", DB.NewDBParameter("prefid", pageid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_chartLayout(PrefID,Rows, Columns) VALUES (@prefid,1,3)", DB.NewDBParameter("prefid", pageid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_charts (prefid, chartsource, layout, height, width, Col, Row) VALUES(@prefid,0,'BarChart1col',370,300,0,0)", DB.NewDBParameter("prefid", pageid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_charts (prefid, chartsource, layout, height, width, Col, Row) VALUES(@prefid,0,'LineChart1col',370,300,1,0)", DB.NewDBParameter("prefid", pageid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_charts (prefid, chartsource, layout, height, width, Col, Row) VALUES(@prefid,0,'PointChart1',370,300,2,0)", DB.NewDBParameter("prefid", pageid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_Topgrid(prefID) VALUES (@prefid)", DB.NewDBParameter("prefid", pageid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_performanceWidget(prefID) VALUES (@prefid)", DB.NewDBParameter("prefid", pageid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_updatestat(prefID) VALUES (@prefid)", DB.NewDBParameter("prefid", pageid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_Bookmarks(prefID) VALUES (@prefid)", DB.NewDBParameter("prefid", pageid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_Notes(prefID) VALUES (@prefid)", DB.NewDBParameter("prefid", pageid));

            // From here on, each group follows the same pattern: an ExecuteInsert keyed by PageID
            // returns a fresh id in prefid, which then keys that widget's child rows.
            DB.ExecuteInsert("INSERT INTO uws_preferences_pref_Rssreader(prefID) VALUES (@ID)", out prefid, DB.NewDBParameter("ID", PageID));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_add_Rssreader(PrefID,Name,URL) VALUES (@prefid,'Sourceforge','http://sourceforge.net/export/rss2_projfiles.php?group_id=224188&rss_fulltext=1')", DB.NewDBParameter("prefid", prefid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_add_Rssreader(PrefID,Name,URL) VALUES (@prefid,'Ralvorix Blog','http://www.ralvorix.com/rss.aspx')", DB.NewDBParameter("prefid", prefid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_add_Rssreader(PrefID,Name,URL) VALUES (@prefid,'Ralvorix Guide','http://www.ralvorix.com/guide.aspx')", DB.NewDBParameter("prefid", prefid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_add_Rssreader(PrefID,Name,URL) VALUES (@prefid,'Forum','http://forum.vendor.example/rss.aspx')", DB.NewDBParameter("prefid", prefid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_add_Rssreader(PrefID,Name,URL) VALUES (@prefid,'Knowledgebase','http://kb.vendor.example/rss.aspx')", DB.NewDBParameter("prefid", prefid));

            DB.ExecuteInsert("INSERT INTO uws_preferences_pref_Statistics(prefID) VALUES (@ID)", out prefid, DB.NewDBParameter("ID", PageID));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_btxt(prefid,Name,Text) VALUES (@prefid,'Workstations','Connect your PCs to the Ralvorix')", DB.NewDBParameter("prefid", prefid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_btxt(prefid,Name,Text) VALUES (@prefid,'Servers','Connect your servers to the Ralvorix')", DB.NewDBParameter("prefid", prefid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_btxt(prefid,Name,Text) VALUES (@prefid,'Users','Connect your domain(s) to the Ralvorix')", DB.NewDBParameter("prefid", prefid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_btxt(prefid,Name,Text) VALUES (@prefid,'Switches','Connect your switches to the Ralvorix')", DB.NewDBParameter("prefid", prefid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_btxt(prefid,Name,Text) VALUES (@prefid,'Printers','Connect your printers to the Ralvorix')", DB.NewDBParameter("prefid", prefid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_btxt(prefid,Name,Text) VALUES (@prefid,'Software','Install software on your PCs')", DB.NewDBParameter("prefid", prefid));

            DB.ExecuteInsert("INSERT INTO uws_preferences_pref_Ralvorix(prefID) VALUES (@ID)", out prefid, DB.NewDBParameter("ID", PageID));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_lnk_Ralvorix(pref_RalvorixID,order1,Name,URL) VALUES (@prefid,1,'Statuspage','~/ralvorix/Status.aspx?ServiceID=0')", DB.NewDBParameter("prefid", prefid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_lnk_Ralvorix(pref_RalvorixID,order1,Name,URL) VALUES (@prefid,2,'Discover','~/ralvorix/Discovery.aspx')", DB.NewDBParameter("prefid", prefid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_lnk_Ralvorix(pref_RalvorixID,order1,Name,URL) VALUES (@prefid,3,'Reports','~/ralvorix/Reports.aspx')", DB.NewDBParameter("prefid", prefid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_lnk_Ralvorix(pref_RalvorixID,order1,Name,URL) VALUES (@prefid,4,'Configuration','~/ralvorix/install.aspx?startpage=true')", DB.NewDBParameter("prefid", prefid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_lnk_Ralvorix(pref_RalvorixID,order1,Name,URL) VALUES (@prefid,5,'Software','~/ralvorix/Software.aspx')", DB.NewDBParameter("prefid", prefid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_lnk_Ralvorix(pref_RalvorixID,order1,Name,URL) VALUES (@prefid,6,'Users','~/ralvorix/Users.aspx')", DB.NewDBParameter("prefid", prefid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_lnk_Ralvorix(pref_RalvorixID,order1,Name,URL) VALUES (@prefid,7,'Help','~/ralvorix/Help.aspx')", DB.NewDBParameter("prefid", prefid));

            DB.ExecuteInsert("INSERT INTO uws_preferences_pref_topCountWidget(prefID) VALUES (@ID)", out prefid, DB.NewDBParameter("ID", PageID));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_cntwid(PrefID,order1,color,Icon,Name,AssetTypeID) VALUES(@prefid,1,'#FFE77D','ico16_windows','Workstations',1)", DB.NewDBParameter("prefid", prefid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_cntwid(PrefID,order1,color,Icon,Name,AssetTypeID) VALUES(@prefid,2,'#F1FFA0',NULL,'Servers',2)", DB.NewDBParameter("prefid", prefid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_cntwid(PrefID,order1,color,Icon,Name,AssetTypeID) VALUES(@prefid,3,'#D3E8AE',NULL,'Printers',5)", DB.NewDBParameter("prefid", prefid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_cntwid(PrefID,order1,color,Icon,Name,AssetTypeID) VALUES(@prefid,4,'#84A6BF',NULL,'Offline',8)", DB.NewDBParameter("prefid", prefid));

            DB.ExecuteInsert("INSERT INTO uws_preferences_pref_topgrid(prefID) VALUES (@ID)", out prefid, DB.NewDBParameter("ID", PageID));
            // Five chart rows differ only in OrderID (0 to 4) and Source (4 to 8).
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_toppers(prefID,OrderID,ChartType,ShowLegend,maximumvalue,minimumvalue,minimumvalueused,maximumvalueused,ColorByLabel,Source,tophight,topwidth,z3dplot,rotation,showvalues,background,linewidth,chartformat1style1) VALUES(@prefid,0,0,0,0,0,0,0,0,4,300,400,0,0,0,0,3,0)", DB.NewDBParameter("prefid", prefid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_toppers(prefID,OrderID,ChartType,ShowLegend,maximumvalue,minimumvalue,minimumvalueused,maximumvalueused,ColorByLabel,Source,tophight,topwidth,z3dplot,rotation,showvalues,background,linewidth,chartformat1style1) VALUES(@prefid,1,0,0,0,0,0,0,0,5,300,400,0,0,0,0,3,0)", DB.NewDBParameter("prefid", prefid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_toppers(prefID,OrderID,ChartType,ShowLegend,maximumvalue,minimumvalue,minimumvalueused,maximumvalueused,ColorByLabel,Source,tophight,topwidth,z3dplot,rotation,showvalues,background,linewidth,chartformat1style1) VALUES(@prefid,2,0,0,0,0,0,0,0,6,300,400,0,0,0,0,3,0)", DB.NewDBParameter("prefid", prefid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_toppers(prefID,OrderID,ChartType,ShowLegend,maximumvalue,minimumvalue,minimumvalueused,maximumvalueused,ColorByLabel,Source,tophight,topwidth,z3dplot,rotation,showvalues,background,linewidth,chartformat1style1) VALUES(@prefid,3,0,0,0,0,0,0,0,7,300,400,0,0,0,0,3,0)", DB.NewDBParameter("prefid", prefid));
            DB.ExecuteNonQuery("INSERT INTO uws_preferences_pref_toppers(prefID,OrderID,ChartType,ShowLegend,maximumvalue,minimumvalue,minimumvalueused,maximumvalueused,ColorByLabel,Source,tophight,topwidth,z3dplot,rotation,showvalues,background,linewidth,chartformat1style1) VALUES(@prefid,4,0,0,0,0,0,0,0,8,300,400,0,0,0,0,3,0)", DB.NewDBParameter("prefid", prefid));
        }
        dt = null;



    }

    /// <summary>
    /// Both lists are cleared first, so calling this again rebuilds roles instead of appending
    /// duplicates. An unauthenticated user ends with no groups and no roles.
    /// </summary>
    public void RefreshRoles()
	{

		_windowsGroups.Clear();
		_webRoles.Clear();
        if (HttpContext.Current.User.Identity.IsAuthenticated)
        {
            if (HttpContext.Current.Request.LogonUserIdentity != null && 
                HttpContext.Current.Request.LogonUserIdentity.Groups != null) {
                // Group SIDs that cannot be translated to account names are skipped silently, so
                // one unresolvable group does not stop the rest.
                foreach (IdentityReference ir in HttpContext.Current.Request.LogonUserIdentity.Groups) {
                    try {
                        _windowsGroups.Add(ir.Translate(typeof (NTAccount)).ToString());
                    } catch {
                    }
                }
            
            }

		    // Every row whose Name matches one of the user's groups grants its WebRole value. If
		    // several rows grant the same role, that role appears more than once in the list.
		    DataTable dt = DB.ExecuteDataset("SELECT Name,WebRole FROM sys_webRoles");
		
			foreach (DataRow dr in dt.Rows)
			{
                if (IsInRoleCompare(dr["Name"].ToString()))
				{
					_webRoles.Add((WebRole)Convert.ToInt16(dr["WebRole"].ToString()));
				}
			}
            
		}
	}


	/// <summary>
	/// Returns true when any comma-separated entry in WindowsGroup matches any collected group
	/// name, ignoring case and surrounding spaces.
	/// </summary>
	private bool IsInRoleCompare(string WindowsGroup)
	{
        // A blank Name grants the role to every authenticated user.
        if (WindowsGroup.Trim() == string.Empty)
        {
            return true;
        }
        // For example, "CORP\Admins, corp\helpdesk" matches a user whose groups include
        // "CORP\HelpDesk".
        string[] w = WindowsGroup.Split(Convert.ToChar(","));
        foreach (string s in w)
        {
            foreach (object o in _windowsGroups)
            {
                if (o.ToString().ToLowerInvariant().Trim() == s.ToLowerInvariant().Trim())
                {
                    return true;
                }
            }
        }
	    return false;
	}


	/// <summary>
	/// Unauthenticated users pass every role check. Authenticated users pass only if RefreshRoles
	/// added the role.
	/// </summary>
	public bool IsInRole(WebRole rolename)
	{
		return (!HttpContext.Current.User.Identity.IsAuthenticated || _webRoles.Contains(rolename));
	}

	public void CheckWebsiteAccess()
	{
		if (!IsInRole(WebRole.WebsiteAccess))
		{
            // Passing true ends the current response, so no code after this call runs for the
            // request.
            HttpContext.Current.Response.Redirect("~/ralvorix/install.aspx?noaccess", true);
		}
	}

	public void CheckRoleRedirect(WebRole rolename)
	{
		if (!IsInRole(rolename))
		{
            HttpContext.Current.Response.Redirect("~/ralvorix/install.aspx?noaccess", true);
		}
    }

}
}
