/*
 * Loads the reference data an asset page needs in one call: asset actions, views, assets sorted by
 * name, the files in the application's customassetactions folder, and the downloads folder
 * setting, each returned through its ref parameter.
 */
using System.Web;
using System.IO;
using System.Data;

namespace LS.CF
{
    public static class AssetPages
    {
        public static void Load(ref DataTable tsysactions, ref DataTable tsysCustomNames, ref DataTable tsysassetlinks, ref FileInfo[] iconlist, ref DataTable tsysconfig)
        {
            tsysactions = DB.ExecuteDataset("SELECT * FROM tsysassetactions");
            tsysCustomNames = DB.ExecuteDataset("SELECT * FROM tsysviews");
            tsysassetlinks = DB.ExecuteDataset("SELECT * FROM tsysassets ORDER BY name");

            //scan scripts folder
            DirectoryInfo d = new DirectoryInfo(HttpContext.Current.Server.MapPath("customassetactions"));
            // GetFiles with no arguments lists only the folder's top level, so files in subfolders
            // are not included.
            iconlist = d.GetFiles();

            tsysconfig = DB.ExecuteDataset("SELECT downloadsfolder FROM tsysoptions");
        }
    }
}
