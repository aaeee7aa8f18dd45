using System;
using System.Data;
using System.IO;
using System.Collections.Generic;
using System.Web;

namespace LS.CF
{
    public static class Widgets
    {
        /// <summary>
        /// Method called when the page is loaded
        /// </summary>
        public static void Load(ref List<string> icons, ref DataTable standardWidgets, ref DataTable widgets)
        {
            // icons must be non-null even though it is replaced below; a null list throws.
            if (icons == null)
                throw new ArgumentNullException("icons");

            widgets = DB.ExecuteDataset("select * from cfWidget", new object[0]);
            standardWidgets = DB.ExecuteDataset("select * from cfWidget where type = 'cf_standard'", new object[0]);

            //Create a list of icons (string collection). This is used to rotate between icons that are assigned to custom widgets
            icons = new List<string>();
            // Rebuilt from scratch on every call, skipping Thumbs.db, so entries never accumulate
            // across calls.
            var icons_folder = new DirectoryInfo(HttpContext.Current.Server.MapPath("~/icons"));
            FileInfo[] iconsInfo = icons_folder.GetFiles();
            foreach (FileInfo iconInfo in iconsInfo)
                if (iconInfo.Name != "Thumbs.db")
                    icons.Add(iconInfo.Name);

        }
    }


}
