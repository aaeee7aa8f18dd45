/*
 * Loads the full asset list from p_AssetsLoad into the caller's out table.
 */
using System.Data;

namespace LS.WS
{
    public static class Assets
    {
        public static void Load(out DataTable tblAssets)
        {
            tblAssets = DB.ExecuteDataset("p_AssetsLoad");
        }
    }
}
