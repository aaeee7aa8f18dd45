/*
 * Makes a thumbnail of an uploaded JPEG, taken from the "file" folder and the "fileName" name, and
 * saves it under imgs/bgimages using the requested height; the resolved path must lie inside
 * Files/Uploads, or nothing happens.
 */
using System;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace LS.WS
{
    public static class Thumbnailaspx
    {
        public static void Load(object sender, EventArgs e)
        {
            HttpContext context = HttpContext.Current;


            // A missing value is null rather than empty, so it passes this test and is
            // concatenated as an empty string below.
            if (context.Request["file"] != string.Empty && context.Request["fileName"] != string.Empty)
            {
                try
                {
                    string _UploadsRoot = Path.GetFullPath(context.Server.MapPath("../Files/Uploads/"));
                    // The trailing separator stops a sibling folder whose name merely starts with
                    // "Uploads" from matching the prefix test below.
                    if (!_UploadsRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        _UploadsRoot = _UploadsRoot + Path.DirectorySeparatorChar;
                    string _FileFullName = "../Files/Uploads/" + context.Request["file"] + "/" + context.Request["fileName"] + ".jpg";
                    _FileFullName = Path.GetFullPath(context.Server.MapPath(_FileFullName));
                    // Paths containing ".." segments are resolved first, so any name that leads
                    // outside the uploads root ends the method quietly.
                    if (!_FileFullName.StartsWith(_UploadsRoot, StringComparison.OrdinalIgnoreCase))
                        return;
                    string _SavePath = context.Server.MapPath("..\\imgs") + "\\bgimages\\";

                    // A missing height converts to 0, and a non-numeric one throws; every
                    // exception is swallowed, so nothing is written to the response either way.
                    ThumbImage.Makethumbnail(_FileFullName, _SavePath, Convert.ToInt32(context.Request["height"]));

                }
                catch { }

            }
           
        }
    }
}
