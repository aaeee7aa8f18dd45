using System;
using System.Collections.Generic;
using System.Data;

namespace LS.Pages
{
    /// <summary>
    /// The list of custom widgets and the icons they can use.
    /// </summary>
    public class Widgets : System.Web.UI.Page
    {
        protected List<string> icons = new List<string>();
        protected DataTable standardWidgets, widgets;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.Widgets.Load(ref icons, ref standardWidgets, ref widgets);
        }
    }
}
