using System;

namespace LS.Pages
{
    /// <summary>
    /// Pings an asset (ping.aspx?ip=assetid) and answers {"Status":1} when it replies, else {"Status":0}.
    /// </summary>
    public class Ping : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LS.WS.Ping.Load(sender, e);
        }
    }
}
