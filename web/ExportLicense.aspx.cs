using System;

namespace LS.Pages
{
    /// <summary>
    /// Downloads a licence list as an XLS workbook.
    /// </summary>
    public class ExportLicense : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            General.ExportLicense();
        }
    }
}
