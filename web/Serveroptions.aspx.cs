using System;

namespace LS.Pages
{
    /// <summary>
    /// The service options of a scan server (?servername=): lookups, network ranges, mail and limits.
    /// </summary>
    public class Serveroptions : System.Web.UI.Page
    {
        protected string servername;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.Serveroptions.Load(ref servername);
        }
    }
}
