using System;
using System.Collections.Generic;

namespace LS.Pages
{
    /// <summary>
    /// The custom widget manager's actions (query value "act"): the form for a new widget, and the
    /// JSON answers of new, update, duplicate, reset and settingUpdate.
    /// </summary>
    public class WidgetActions : System.Web.UI.Page
    {
        protected List<string> icons = new List<string>();

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.WidgetActions.Load(ref icons);
        }
    }
}
