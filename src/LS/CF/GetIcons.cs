/*
 * Answers the request with a JSON object whose icons array lists each file in /images/icons/small
 * except Thumbs.db, using the file name as both value and text.
 */
using System.Web;

namespace LS.CF
{
    public static class GetIcons
    {
        public static void Load()
        {
            var myPage = (System.Web.UI.Page)HttpContext.Current.Handler;
            var ctx = HttpContext.Current;
            // The role check runs before any directory read or output.
            User.Current().CheckRoleRedirect(WebRole.EditConfiguration);

            System.IO.DirectoryInfo objDir = new System.IO.DirectoryInfo(ctx.Server.MapPath("/images/icons/small"));
            System.IO.FileInfo[] arrFiles = objDir.GetFiles();
            string str = "{ \"icons\": [";

            foreach (System.IO.FileInfo objFile in arrFiles)
            {
                if (objFile.Name != "Thumbs.db")
                {
                    str += "{ \"value\": \"" + objFile.Name + "\", \"text\": \"" + objFile.Name + "\"},";
                }
            }
            // Drops the comma after the last entry.
            str = str.Remove(str.Length - 1);
            str += "]}";
            ctx.Response.Write(str);
        }
    }
}
