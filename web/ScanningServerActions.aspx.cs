using System;

namespace LS.Pages
{
    /// <summary>
    /// The actions of the scanning methods' grids: targets, exclusions, ranges, members, schedules, filters, scan items and tasks.
    /// </summary>
    public class ScanningServerActions : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.ScanningServerActions.Load(sender, e);
        }
    }
}
