/*
 * Handles the bookmarks widget, which either saves posted bookmarks into the host control's XML
 * State or loads the stored State. It then hands the items element and its count back to the page
 * through ref parameters. The host is the current handler cast to BaseControl. SetBookmarks seeds
 * two default entries when no State exists.
 */
#region

using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml.Linq;

#endregion

namespace LS.Widgets
{
    public static class Bookmarks
    {
        /// <summary>
        /// Must run during a request whose Handler is a BaseControl; the cast throws otherwise.
        /// </summary>
        public static void Load(object sender, EventArgs e, ref HtmlForm WidgetForm, ref XElement bookmarks, ref HiddenField nrBookmarks)
        {
            HttpContext HC = HttpContext.Current;
            BaseControl BC = (BaseControl)HttpContext.Current.Handler;
            WidgetForm.Action = BC.FormAction;

            if (BC.IsSaveState())
            {
                BC.State = new XElement("Settings", string.Empty);

                int  count;
                // A missing or non-numeric itemscount leaves count at 0, so an empty items list is
                // saved.
                int.TryParse(HC.Request["itemscount"], out count);
                XElement items = new XElement("items");
                // Fields run from 1 to itemscount; indices without a url field are skipped. With
                // itemscount=3 and no url2, only items 1 and 3 are kept.
                for (int i = 1; i < count + 1; i++)
                {
                    if (HC.Request["url" + i] != null)
                    {
                        XElement item = new XElement("item");
                        item.Add(new XElement("name", HC.Request["name" + i]));
                        item.Add(new XElement("url", HC.Request["url" + i]));
                        items.Add(item);
                    
                    }                   
                }

                // The XElement copy constructor adds a copy of items to State.
                BC.State.Add(new XElement(items));
                
                BC.SaveState();
  
                SetBookmarks(ref bookmarks ,ref nrBookmarks);   
            }
            else
            {
                BC.LoadState();
               
                SetBookmarks(ref bookmarks ,ref nrBookmarks);                  
            }
        }

        private static void SetBookmarks(ref XElement bookmarks, ref HiddenField nrBookmarks)
        {
            BaseControl bc = (BaseControl)HttpContext.Current.Handler;

            // Applies when no state was stored or loaded; the two defaults are built only in
            // memory and are not saved here.
            if (bc.State == null)
            {
                bc.State = new XElement("Settings", string.Empty);

                XElement ibookmarks = new XElement("items");

                XElement item = new XElement("item");
                item.Add(new XElement("name", "Sourceforge"));
                item.Add(new XElement("url", "http://sourceforge.net/export/rss2_projfiles.php?group_id=224188&rss_fulltext=1"));
                ibookmarks.Add(item);

                item = new XElement("item");
                item.Add(new XElement("name", "Ralvorix Blog"));
                item.Add(new XElement("url", "http://www.ralvorix.com/rss.aspx"));
                ibookmarks.Add(item);

                bc.State.Add(ibookmarks);
            }

            bookmarks = bc.State.Element("items");

            // Publishes the item count to the page, e.g. "2" for the seeded defaults.
            nrBookmarks.Value = bookmarks.Elements().Count().ToString();

        }

    }
}
