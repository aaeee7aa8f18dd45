/*
 * Fills the caller's three tables: Pages and Reportpages from the GetDashDP and GetDashDR
 * procedures, and Advancedsettings with every AdvancedSettings row.
 */
using System.Data;

namespace GARTATRO.CF
{
    public static class Dashboard
    {
        public static void Load(ref DataTable Advancedsettings,
                                ref DataTable Pages, ref DataTable Reportpages)
        {
            Pages = DB.ExecuteDataset("exec GetDashDP");
            Reportpages = DB.ExecuteDataset("exec GetDashDR");
            Advancedsettings = DB.ExecuteDataset("Select * from [AdvancedSettings]");
        }
    }
}
