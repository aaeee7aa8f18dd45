using System;

namespace LS.Pages
{
    /// <summary>
    /// Downloads a report's result as XML, delimited text or an XLS workbook.
    /// </summary>
    public class Export : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            General.Export();
        }
    }
}
