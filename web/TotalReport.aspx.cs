using System;

namespace LS.Pages
{
    /// <summary>
    /// The row total of a report as JSON (idtotal), or its reset (totalname).
    /// </summary>
    public class TotalReport : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LS.WS.TotalReport.Load(sender, e);
        }
    }
}
