/*
 * Fills a license-tracking view through ref parameters: two tables from separate stored procedures
 * and the current culture's currency symbol for formatting amounts.
 */
using System.Globalization;

namespace LS.CF
{
    public static class LicenseTracking
    {
        public static void Load(ref System.Data.DataTable tblLicenses, ref System.Data.DataTable tbloslicenses, ref string CurrencySymbol)
        {
            tblLicenses = DB.ExecuteDataset("LSUsersSelectLicenseTracker");
            tbloslicenses = DB.ExecuteDataset("LSOSUsersSelectLicenseTracker");
            CurrencySymbol = CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol;
        }
    }
}
