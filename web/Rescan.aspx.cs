using System;

namespace LS.Pages
{
    /// <summary>
    /// Queues a rescan (Rescan.aspx?ip=&amp;utype=&amp;service=, or ?report=&amp;rtype= for the assets of a report) and answers JSON.
    /// </summary>
    public class Rescan : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LS.WS.Rescan.Load(sender, e);
        }
    }
}
