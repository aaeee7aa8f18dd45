using System;

namespace LS.Pages
{
    /// <summary>
    /// The state of a rescan (Scanstatus.aspx?utype=&amp;service=&amp;server_id=): in progress, its place in the queue, or the service down.
    /// </summary>
    public class Scanstatus : System.Web.UI.Page
    {
        protected bool Inprogress, serverdown;
        protected int Placeinqueue;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.WS.Scanstatus.Load(sender, e, out Inprogress, ref Placeinqueue, ref serverdown);
        }
    }
}
