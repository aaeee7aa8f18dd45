using System;

namespace LS.Pages
{
    /// <summary>
    /// The scan queue's refresh: the server's state and its queues as JSON.
    /// </summary>
    public class ScanningQueueActions : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.ScanningQueueActions.Load(sender, e);
        }
    }
}
