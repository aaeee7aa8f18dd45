/*
 * Reads the search, fulltextsearch and delimeteredlijst request values, using an empty string for
 * any that are absent. It passes them to General.ProcessSearch and redirects the browser to the
 * path that call returns, which ends the response.
 */
using System;
using System.Web;

namespace LS.WS
{
    public static class Goto
    {
        public static void Load(object sender, EventArgs e)
        {
            HttpContext context = HttpContext.Current;
            string search = string.Empty;
            string fulltextsearch = string.Empty;
            string delimitedlist = string.Empty;
            if (context.Request["search"] != null) {
                search = context.Request["search"];
            }
            if (context.Request["fulltextsearch"] != null) {
                fulltextsearch = context.Request["fulltextsearch"];
            }
            if (context.Request["delimeteredlijst"] != null) {
                delimitedlist = context.Request["delimeteredlijst"];
            }
            string path = General.ProcessSearch(search, fulltextsearch, delimitedlist);
            context.Response.Redirect(path);
        }
    }
}
