/*
 * Prepares a scanning-settings page for one scan server, handing tables back through ref
 * parameters. The server comes from the scanserver request field, or else from the first row of
 * the server list. The do-not-scan and server tables are loaded on every request. On first load
 * the other tables are fetched filtered by that server, except the IP-range credential table,
 * which is loaded unfiltered. On postback none of those are set here and ProcessPostBack runs
 * instead.
 */
using System.Web;
using System.Web.UI;

namespace LS.CF
{
	public static partial class ScanningMethods
	{
		public static void Load(ref string scanserver, ref System.Data.DataTable serverDetails, ref System.Data.DataTable domains, ref System.Data.DataTable oUfilter, ref System.Data.DataTable sitefilter, ref System.Data.DataTable workgroups, ref System.Data.DataTable ipscanranges, ref System.Data.DataTable ipExclude, ref System.Data.DataTable eventlogschedule, ref System.Data.DataTable scheduledscan, ref System.Data.DataTable tsysDonotscan, ref System.Data.DataTable tsysuserschedule,
			ref System.Data.DataTable servers, ref System.Data.DataTable tsysIPRangeCredentials)
		{
			System.Web.UI.Page p = (Page)HttpContext.Current.Handler;
			HttpContext context = HttpContext.Current;

			tsysDonotscan = DB.ExecuteDataset("LSUsersSelectTsysDonotscan");
			servers = DB.ExecuteDataset("LSCoreSelectRsiComputerSystem");

			scanserver = context.Request["scanserver"];

			// With no scanserver in the request and an empty server table, Rows[0] throws, and
			// nothing here catches it.
			if (scanserver == null) scanserver = servers.Rows[0]["servername"].ToString();

			if (p.IsPostBack == false)
			{
				serverDetails = DB.ExecuteDataset("LSUsersSelectScanServerPerID", DB.NewDBParameter("@scanner", scanserver));
				domains = DB.ExecuteDataset("LSCoreSelectTSIADDomains", DB.NewDBParameter("@scanner", scanserver));
				oUfilter = DB.ExecuteDataset("LSOSCoreSelectTSADDomainOU", DB.NewDBParameter("@scanner", scanserver));
				sitefilter = DB.ExecuteDataset("LSOSCoreSelectADSites", DB.NewDBParameter("@scanner", scanserver));
				workgroups = DB.ExecuteDataset("LSCoreSelectTSysWorkgroups", DB.NewDBParameter("@scanner", scanserver));
				ipscanranges = DB.ExecuteDataset("LSCoreSelectTSysRangeCrawler", DB.NewDBParameter("@scanner", scanserver));
				ipExclude = DB.ExecuteDataset("LSCoreSelectTSysExcludeIP", DB.NewDBParameter("@scanner", scanserver));
				eventlogschedule = DB.ExecuteDataset("LSCoreSelectTSysEventlog", DB.NewDBParameter("@scanner", scanserver));
				scheduledscan = DB.ExecuteDataset("LSUsersSelectTSysSchedule", DB.NewDBParameter("@scanner", scanserver));
				tsysuserschedule = DB.ExecuteDataset("LSOSUsersSelectTSysUserSchedule", DB.NewDBParameter("@scanner", scanserver));
				tsysIPRangeCredentials = DB.ExecuteDataset("LSCoreSelectTSysIprangeCredential");
			}
			else
			{
				// On this path the ref tables other than tsysDonotscan and servers keep the values
				// the caller passed in.
				ProcessPostBack();
			}
		}
	}
}
