using System.Data;

namespace GARTATRO.CF
{
    public static class Dashboard
    {
        public static void Load(ref DataTable Advancedsettings,
                                ref DataTable Pages, ref DataTable Reportpages)
        {
            Pages = GARTATRO.CF.DB.ExecuteDataset("exec GetDashDP");
            Reportpages = GARTATRO.CF.DB.ExecuteDataset("exec GetDashDR");
            Advancedsettings = GARTATRO.CF.DB.ExecuteDataset("Select * from [AdvancedSettings]");
        }
    }
}
