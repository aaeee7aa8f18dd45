/*
 * On POST, deletes the posted tabgroup's tabs for the current user's PageID and writes a JSON
 * object with an empty message around the delete; a missing tabgroup converts to 0. Other HTTP
 * methods get an empty response.
 */
using System;
using System.Web;
using System.Web.SessionState;

namespace LS.WS
{
    public static class RemoveTab
    {
        public static void Load(object sender, EventArgs e)
        {
            HttpContext context = HttpContext.Current;
            if (context.Request.HttpMethod == "POST") {
                int tabgroup = Convert.ToInt32(context.Request.Form["tabgroup"]);
                context.Response.Write("{\"message\":\"\"");
                DB.ExecuteNonQuery("DELETE FROM pagestabs WHERE tabgroup=@tabid AND userid=@userid", DB.NewDBParameter("@tabid", tabgroup), DB.NewDBParameter("@userid", User.Current().PageID));
                context.Response.Write("}");
            }
        }
    }
}
