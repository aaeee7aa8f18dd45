/*
 * Prepares data for the main master page and, for the two limited standard editions, a short-lived
 * notice banner. Init returns tab, domain, device and asset group tables through out parameters.
 * It sets the browsercheck and updatecheck flags at most once per session, using session markers
 * to remember they ran. When the device total exceeds the edition's limit, it registers a startup
 * script built by LoyalUserJS on the current page.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LS.WS
{
    public static class MainMaster
    {
        /// <summary>
        /// browsercheck is ref but is set to false on entry, so the caller's incoming value is
        /// never read.
        /// </summary>
        public static void Init(object sender, System.EventArgs e, out DataTable dsTabs, out DataTable dsdomains, out DataTable dsdevices, out DataTable dsassetgroups, ref bool browsercheck, out bool updatecheck, out string webversion, out string serviceversion)
        {
            HttpContext context = HttpContext.Current;
            updatecheck = false;
            browsercheck = false;
            webversion = string.Empty;
            serviceversion = string.Empty;
            // Only shared tabs (userid null) for the user's PageID are loaded, ordered by tabid.
            dsTabs = DB.ExecuteDataset("select * from pagestabs WITH (READUNCOMMITTED) where pagestabs.pageid = @pageid and pagestabs.userid is null order by tabid", DB.NewDBParameter("@pageid", User.Current().PageID));
            dsdomains = DB.GetDataFromCache(true, 30, "Domain", "Domain");
            dsdevices = DB.GetDataFromCache(true, 30, "Devices", "Devices");
            dsassetgroups = DB.GetDataFromCache(true, 30, "Assetgroups", "Assetgroups");
            // The browser test runs only on the first Init of a session. browsercheck becomes true
            // only for Internet Explorer below version 8 whose user agent lacks the wars_it text.
            if (context.Session["browsercheck"] == null) {
                context.Session["browsercheck"] = bool.TrueString;
                if (context.Request.Browser.Browser == "IE" && context.Request.Browser.MajorVersion < 8 && !context.Request.UserAgent.Contains("wars_it")) {
                    browsercheck = true;
                }
            }
            // Session_Start stores False in startupdatecheck, so the settings are read on the
            // first Init of each session. updatecheck and the version strings are filled only when
            // the UpdateCheck setting is on.
            if (!bool.TrueString.Equals(context.Session["startupdatecheck"])) {
                context.Session["startupdatecheck"] = bool.TrueString;
                DataTable dtcheckophaalnieuweupdate = DB.ExecuteDataset("exec dbo.spGetSettings ", new object[0]);
                if (dtcheckophaalnieuweupdate.Rows.Count > 0 && (bool)dtcheckophaalnieuweupdate.Rows[0]["UpdateCheck"]) {
                    General.GetCurrentVersion(out webversion, out serviceversion);
                    updatecheck = true;
                }
            }
            //Check if user has licenses, show a loyal user notification and loyal user block with text based on amount of devices inventoried
            if (User.Current().License.Edition == LicenseType.Standard750 || User.Current().License.Edition == LicenseType.Standard250) {
                string licensetext = string.Empty;
                if (User.Current().License.Edition == LicenseType.Standard750) {
                    licensetext = "<span style=\'font-weight:bold; color:white;\'>You are currently using the standard edition valid for 750 devices</span>";
                } else {
                    licensetext = "<span style=\'font-weight:bold; color:white;\'>You are currently using the standard edition valid for 250 devices</span>";
                }
                int totaldevices = 0;
                // Devices are summed over the Total column; rows whose value is not a boxed int,
                // such as DBNull, are skipped by the empty catch.
                foreach (DataRow dr in dsdevices.Rows) {
                    try {
                        totaldevices += (int)dr["Total"];
                    } catch {
                    }
                }
                // The limit is 750 or 250 depending on the edition, e.g. 800 devices exceeds
                // Standard750 while 700 does not.
                if ((totaldevices > 750 && User.Current().License.Edition == LicenseType.Standard750) || (totaldevices > 250 && User.Current().License.Edition == LicenseType.Standard250)) {
                    // The first time a session exceeds the limit, the current time is stored and
                    // kept for the rest of the session.
                    if (context.Session["LoyalUserBlock2"] == null) {
                        if ((totaldevices > 750 && User.Current().License.Edition == LicenseType.Standard750) || (totaldevices > 250 && User.Current().License.Edition == LicenseType.Standard250)) {
                            context.Session["LoyalUserBlock2"] = System.DateTime.Now;
                        } else {
                            context.Session["LoyalUserBlock2"] = System.DateTime.Now.AddSeconds(-3600);
                        }
                    }
                    // The banner is registered only within 30 seconds of the stored time. It
                    // therefore shows on pages loaded during the first 30 seconds after the limit
                    // was first seen in this session.
                    DateTime dtloyaluserblock = (DateTime)context.Session["LoyalUserBlock2"];
                    dtloyaluserblock = dtloyaluserblock.AddSeconds(30);
                    if (dtloyaluserblock > System.DateTime.Now) {
                        // The current handler is cast to Page, so this path requires Init to be
                        // called during a page request.
                        var scriptpage = (Page)HttpContext.Current.Handler;
                        var contentplaceholder = (ContentPlaceHolder)scriptpage.Master.FindControl("ContentPlaceHolder1");
                        scriptpage.ClientScript.RegisterStartupScript(scriptpage.GetType(), "LoyalUserBlock", LoyalUserJS("<div>" + licensetext + "</div><span style=\'font-weight:bold; color:white;\'> To upgrade your license got to license tab in the admin section</span>", "<span style=\'font-weight:bold; color:white;\'> Click to remove all window blocks for 1 hour</span>"), true);
                    }
                }
            }
        }
        /// <summary>
        /// Returns a jQuery script that defines and immediately calls $.loyalUserBlock. It creates
        /// or reuses a .loyalUserBlock div inside #content and fills it with loyaltext wrapped in a
        /// link to the site prefix, with clicktext below. The div is removed after 600 seconds or
        /// on its first click. Both texts are placed inside double-quoted JavaScript strings
        /// unescaped, so they must not contain double quotes or line breaks.
        /// </summary>
        private static string LoyalUserJS(string loyaltext, string clicktext)
        {
            var builder = new StringBuilder("$.loyalUserBlock = function(args) {" + "var defaults = {position: {top: 0, right: 0}, timeout: 600};");
            builder.Append("args = $.extend({}, defaults, args);");
            builder.Append("var log = function(level, target) {");
            builder.Append("var timerReference = null;");
            builder.Append("var container = $(\'.loyalUserBlock\');");
            builder.Append("if (container.length === 0) {");
            builder.Append("container = $(\"<div>\").addClass(\'loyalUserBlock\').appendTo(\'#content\');");
            builder.Append("container.css({position: \'absolute\', left: 690, width: \'300px\', zIndex: 1000, background: \'#000\', padding: \'10px 10px\', color: \'#fff\', fontSize: \'13px\', fontFamily: \'verdana\'});");
            builder.Append('}');
            builder.Append("container.css(args.position);");
            builder.Append("container.html(\"<a href=\'" + General.PathPrefix() + "\'>" + loyaltext + "</a>\");");
            builder.Append("container.addClass(\'r-content-\' + level);");
            builder.Append("timerReference = setTimeout(function(){");
            builder.Append("container.remove();");
            builder.Append("}, args.timeout * 1000);container.append(\"<br>" + clicktext + "\");");
            builder.Append("container.one(\'click\', function(e){");
            builder.Append("container.remove();");
            builder.Append("if(timerReference !== 0) {");
            builder.Append("window.clearTimeout(timerReference);");
            builder.Append("}");
            builder.Append("if (target !== undefined) {");
            builder.Append("window.location = typeof target === \"object\" ? target.attr(\'href\') : target;");
            builder.Append("}");
            builder.Append("return false;");
            builder.Append("});");
            builder.Append("return container;");
            builder.Append("};");
            builder.Append("return log(\'notice\');");
            builder.Append("};$.loyalUserBlock();");
            return builder.ToString();
        }
    }
}
