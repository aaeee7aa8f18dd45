using System;
using System.Data;
using System.Web.UI.WebControls;

namespace LS.Pages
{
    /// <summary>
    /// Software licences: the licence, device, exclusion, software and attachment lists of an action, and its
    /// actions (JSON, text or file answers).
    /// </summary>
    public class my_licenses : System.Web.UI.Page
    {
        // The actions that show a list on the page; every other action, and every postback, answers alone.
        static readonly string[] lists = { "multiadd", "adddevices", "addcms", "excludelicensetypes", "excludeconfigs", "excludedevices", "excludesoftware", "excludehotfixes" };
        protected string currentsymbol, dateformat4jquery;
        protected DataTable licensetypes, dtresults;
        protected GridView results, types;
        protected FileUpload file_lic;
        protected TextBox txt_filename, txt_newfilename;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.LicenseActions.Load(ref currentsymbol, ref dateformat4jquery, ref licensetypes, ref dtresults);
            string action = Request["action"];
            if (action != null && (IsPostBack || Array.IndexOf(lists, action.ToLower()) < 0))
                Response.End();
            results.DataSource = dtresults;
            types.DataSource = licensetypes;
            results.DataBind();
            types.DataBind();
        }
    }
}
