using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml.Linq;

namespace LS.Pages
{
    /// <summary>
    /// The bookmarks widget: a list of links, kept in the widget's state.
    /// </summary>
    public class BookmarksWidget : LS.BaseControl
    {
        protected HtmlForm WidgetForm;
        protected XElement bookmarks;
        protected HiddenField nrBookmarks;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.Widgets.Bookmarks.Load(sender, e, ref WidgetForm, ref bookmarks, ref nrBookmarks);
        }
    }
}
