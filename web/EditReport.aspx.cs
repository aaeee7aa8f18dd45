using System;

namespace LS.Pages
{
    /// <summary>
    /// The report editor: the SQL of a report, its title and who saved it last.
    /// </summary>
    public class EditReport : System.Web.UI.Page
    {
        protected string reporttitle = string.Empty, lastsaved = string.Empty, lastsavedby = string.Empty, prevlink, SQL = string.Empty;
        protected bool showTitle = true;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.WS.EditReport.Load(sender, e, ref reporttitle, ref lastsaved, ref lastsavedby, out prevlink, ref showTitle, ref SQL);
        }
    }
}
