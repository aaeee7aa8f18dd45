using System;

namespace LS.Pages
{
    /// <summary>
    /// The user's settings (date format and name); also answers the dashboard's SaveTabs and
    /// DeceivingPageClose requests.
    /// </summary>
    public class Usersettings : System.Web.UI.Page
    {
        protected string dateformat, webusername;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.WS.Usersettings.Load(sender, e, out dateformat, out webusername);
        }
    }
}
