using System;
using System.Data;
using System.Web.UI.WebControls;

namespace LS.Pages
{
    /// <summary>
    /// The scanning methods of a scan server: its domains, filters, workgroups, IP ranges, exclusions,
    /// schedules and credentials, and the computers never scanned.
    /// </summary>
    public class ScanningMethods : System.Web.UI.Page
    {
        protected string scanserver;
        protected DataTable serverDetails, domains, oUfilter, sitefilter, workgroups, ipscanranges, ipExclude, eventlogschedule, scheduledscan, tsysDonotscan, tsysuserschedule, servers, tsysIPRangeCredentials;
        protected GridView serverDetailsGrid, domainsGrid, oUfilterGrid, sitefilterGrid, workgroupsGrid, ipscanrangesGrid, ipExcludeGrid, eventlogscheduleGrid, scheduledscanGrid, tsysuserscheduleGrid, tsysIPRangeCredentialsGrid, tsysDonotscanGrid;

        protected void Page_Load(object sender, EventArgs e)
        {
            LS.CF.ScanningMethods.Load(ref scanserver, ref serverDetails, ref domains, ref oUfilter, ref sitefilter, ref workgroups, ref ipscanranges, ref ipExclude, ref eventlogschedule, ref scheduledscan, ref tsysDonotscan, ref tsysuserschedule, ref servers, ref tsysIPRangeCredentials);
            Bind(serverDetailsGrid, serverDetails); Bind(domainsGrid, domains); Bind(oUfilterGrid, oUfilter); Bind(sitefilterGrid, sitefilter);
            Bind(workgroupsGrid, workgroups); Bind(ipscanrangesGrid, ipscanranges); Bind(ipExcludeGrid, ipExclude); Bind(eventlogscheduleGrid, eventlogschedule);
            Bind(scheduledscanGrid, scheduledscan); Bind(tsysuserscheduleGrid, tsysuserschedule); Bind(tsysIPRangeCredentialsGrid, tsysIPRangeCredentials); Bind(tsysDonotscanGrid, tsysDonotscan);
        }

        /// <summary>On a postback only the server list and the do-not-scan list are loaded.</summary>
        static void Bind(GridView grid, DataTable table)
        {
            if (table == null) return;
            grid.DataSource = table;
            grid.DataBind();
        }
    }
}
