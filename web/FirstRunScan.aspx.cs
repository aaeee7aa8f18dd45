using System;
using System.Web.UI;

namespace LS.Pages
{
    /// <summary>
    /// The progress of the first scan (FirstRunScan.aspx?type=&amp;destination=&amp;assetid=), or with ?marktchecked=all the
    /// scan server's state as JSON, which is then the whole answer.
    /// </summary>
    public class FirstRunScan : Page
    {
        protected bool inprogress, serverdown;
        protected int placeinqueue;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.WS.FirstRunScan.Load(sender, e, ref inprogress, ref placeinqueue, ref serverdown);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (Request["marktchecked"] != "all") base.Render(writer);
        }
    }
}
