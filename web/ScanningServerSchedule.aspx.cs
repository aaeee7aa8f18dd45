using System;

namespace LS.Pages
{
    /// <summary>
    /// The schedule of a scheduled item, scan item or task: its days and times.
    /// </summary>
    public class ScanningServerSchedule : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.ScanningServerActions.LoadSchedule(sender, e);
        }
    }
}
