using System;

namespace LS.Pages
{
    /// <summary>
    /// Turns the update check in the browser on or off (action=upd, uptobrowser=true|false).
    /// </summary>
    public class UpdateConfig : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.UpdateConfig.Load();
        }
    }
}
