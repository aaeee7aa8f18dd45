using System;
using System.Data;
using System.Web.UI.WebControls;

namespace LS.Pages
{
    /// <summary>
    /// The report viewer: trends, the change log by change type, or any report or named object by id.
    /// </summary>
    public class Report : System.Web.UI.Page
    {
        protected int count;
        protected string dbParams = string.Empty, errormessage = string.Empty, reportname, strpage, title, url;
        protected DataTable dschanges, dsreportinfo, result;
        protected bool hasassetid, hasthestate, readonlyrep;
        protected Repeater changetypes;
        protected GridView grid;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.WS.Reportaspx.Load(sender, e, out count, ref dbParams, ref dschanges, ref dsreportinfo, ref errormessage, ref hasassetid, ref hasthestate, ref readonlyrep, out reportname, out result, ref strpage, out title, out url);
            changetypes.DataSource = dschanges;
            changetypes.DataBind();
            grid.DataSource = result;
            grid.DataBind();
        }
    }
}
