using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI.WebControls;

namespace LS.Pages
{
    /// <summary>
    /// The database options: the size of the database (datasource=sqldb) and running a SQL script
    /// (datasource=sqldbce, sqlstring=...), whose results are written before this markup.
    /// </summary>
    public class Databaseoptions : System.Web.UI.Page
    {
        protected DataTable dsTableSpace;
        protected Dictionary<string, long> size;
        protected GridView tablespace;

        protected void Page_Load(object sender, EventArgs e)
        {
            GARTATRO.CF.Databaseoptions.Load(ref dsTableSpace, ref size);
            tablespace.DataSource = dsTableSpace;
            tablespace.DataBind();
        }
    }
}
