/*
 * Requires the EditConfiguration role through CheckRoleRedirect, then for action upd parses
 * uptobrowser with bool.Parse and stores it through upd17. Any other action writes an empty
 * response.
 */
using System.Web;

namespace LS.CF
{
    public static class UpdateConfig
    {
        public static void Load()
        {
            HttpContext c = HttpContext.Current;
            User.Current().CheckRoleRedirect(LS.WebRole.EditConfiguration);
            if (c.Request["action"] == "upd")
            {
                bool updatecheck = bool.Parse(c.Request["uptobrowser"]);
                DB.ExecuteNonQuery("upd17", DB.NewDBParameter("servername", updatecheck));
            }
            else
            {
                c.Response.Write(string.Empty);
            }
        }

    }

}
