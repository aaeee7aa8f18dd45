using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI.WebControls;

namespace LS.Pages
{
    /// <summary>
    /// The credentials overview: every credential, grouped by type, domain and IP, and the IP-range credentials.
    /// </summary>
    public class Credentials : System.Web.UI.Page
    {
        protected DataTable credentials, globalcredentials, domaincredentials, uniqueipcredentials, uniquewindowscredentials, tsysIPRangeCredentials;
        protected List<string> Domains = new List<string>(), UniqueIps = new List<string>();
        protected GridView gvCredentials, gvGlobal, gvWindows, gvIPRanges;
        protected Repeater rpDomains, rpUniqueIps;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.Credentials.Load(ref credentials, ref globalcredentials, ref domaincredentials, ref uniqueipcredentials, ref uniquewindowscredentials, ref Domains, ref UniqueIps, ref tsysIPRangeCredentials);
            gvCredentials.DataSource = credentials;
            gvGlobal.DataSource = globalcredentials;
            rpDomains.DataSource = Domains;
            rpUniqueIps.DataSource = UniqueIps;
            gvWindows.DataSource = uniquewindowscredentials;
            gvIPRanges.DataSource = tsysIPRangeCredentials;
            DataBind();
        }

        /// <summary>The rows of a table whose column holds the value, a NULL counting as empty.</summary>
        protected DataView Rows(DataTable table, string column, string value)
        {
            return new DataView(table, "ISNULL(" + column + ", '') = '" + value.Replace("'", "''") + "'", null, DataViewRowState.CurrentRows);
        }
    }
}
