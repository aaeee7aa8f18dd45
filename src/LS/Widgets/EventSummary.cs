/*
 * Drives an event summary widget that counts recent events per log, event code, source and domain
 * role. A save request stores the domain, role and day count from the controls as XML state and
 * saves it; otherwise the stored state is loaded. Both paths then call filloutmembers, which
 * resets the role list, copies the state into the controls and output fields, and runs the summary
 * query into result.
 */
namespace LS.Widgets {
    using System;
    using System.Data;
    using System.Xml.Linq;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Web;


    public static class EventSummary {
        public static void Load(object sender, EventArgs e, ref HtmlForm WidgetForm, ref int dayss, ref string displaydomainrole, ref string domain, ref DataTable result, ref int thedomainrole, ref TextBox txtdomain, ref TextBox days, ref DropDownList domainrole) {

            BaseControl dashboard = (BaseControl)HttpContext.Current.Handler;

            WidgetForm.Action = dashboard.FormAction;

            if (dashboard.IsSaveState()) {
                dashboard.State = new XElement("Widget", string.Empty);                
                dashboard.State.Add(new XElement("Domain", txtdomain.Text));
                dashboard.State.Add(new XElement("DomainRoleID", domainrole.SelectedValue));
                int tempdays;
                // A non-integer day entry is stored as 7; a valid one is stored in its parsed
                // form, so " 14" becomes "14".
                dashboard.State.Add(new XElement("Days", int.TryParse(days.Text, out tempdays) ? tempdays.ToString() : "7"));
                dashboard.SaveState();

                filloutmembers(ref dayss, ref displaydomainrole, ref domain, ref result, ref thedomainrole, ref txtdomain, ref days, ref domainrole);
            } else {
                dashboard.LoadState();
                filloutmembers(ref dayss, ref displaydomainrole, ref domain, ref result, ref thedomainrole, ref txtdomain, ref days, ref domainrole);
            }
        }

        /// <summary>
        /// With no state it only sets 7 days and an empty result and returns before any query.
        /// </summary>
        private static void filloutmembers(ref Int32 dayss, ref string displaydomainrole, ref string domain, ref DataTable result, ref Int32 thedomainrole, ref TextBox txtdomain, ref TextBox days, ref DropDownList domainrole ) {

            BaseControl dashboard = (BaseControl)HttpContext.Current.Handler;


            // Whatever DataBind loads is cleared; inserting each fixed item at index 0 in reverse
            // leaves the order All (0), Workstations (3), Servers (2).
            domainrole.DataTextField = "RoleName";
            domainrole.DataValueField = "DomainRoleID";
            domainrole.DataBind();
            domainrole.Items.Clear();
            domainrole.Items.Insert(0, new ListItem("Servers", "2"));
            domainrole.Items.Insert(0, new ListItem("Workstations", "3"));
            domainrole.Items.Insert(0, new ListItem("All", "0"));


            if (dashboard.State == null) {
                days.Text = "7";
                result = new DataTable();
            return;
            }

            domain = dashboard.State.Element("Domain").Value;
            var domainroleid = dashboard.State.Element("DomainRoleID").Value;
            dayss = Int32.Parse(dashboard.State.Element("Days").Value);
            // Convert.ToInt32 throws on a non-numeric stored role; an ID other than 0, 2 or 3
            // leaves displaydomainrole unchanged.
            switch (Convert.ToInt32(dashboard.State.Element("DomainRoleID").Value)) {
                case 2:
                    displaydomainrole = "Servers";
                    break;
                case 3:
                    displaydomainrole = "Workstations";
                    break;
                case 0:
                    displaydomainrole = string.Empty;
                    break;
            }
            txtdomain.Text = domain;
            // The stored ID has to match one of the three inserted values to be selected.
            domainrole.SelectedValue = domainroleid;
            days.Text = dayss.ToString() ?? string.Empty;
            thedomainrole = Convert.ToInt32(domainroleid);

            // The inner query groups the filtered events by log, code, source and role; the outer
            // one groups those rows again and renames the source values log and Microsoft FSRM.
            var sql = @"SELECT COUNT(LogFile)AS HowMany,LogFile AS EventLog, 
 (CASE WHEN source='log' THEN 'System/Security/Application' WHEN source = 'Microsoft FSRM' THEN 'FSRM' else Source END) As Source, EventCode, RoleName,COUNT(ID) AS Eventcount FROM (
SELECT eventlogtype.EventLogName AS LogFile, eventcode.EventCode AS EventCode,COUNT(eventcode.ID) AS ID,eventsource.SourceName As Source, tblDomainRoles.RoleName 
FROM tblEventLog eventlog
INNER JOIN tblAssets  ON eventlog.assetid = tblAssets.AssetId 
INNER JOIN tblEventLogTypes eventlogtype ON eventlog.fkLogType = eventlogtype.ID 
INNER JOIN tblEventLogCodes eventcode ON eventlog.fkEventCode = eventcode.ID 
INNER JOIN tblEventLogSources eventsource ON eventlog.fkSource = eventsource.ID
                                LEFT JOIN tblDomainRoles ON tblDomainRoles.DomainRoleID = tblAssets.DomainRole
                                 LEFT JOIN tblAdComputers ON tblAssets.assetname = tblADComputers.ComputerName 
WHERE CAST(eventlog.DateAdded AS DATE) <= GETDATE() AND CAST(eventlog.DateAdded AS DATE) >= GETDATE()-@days ";

            // An empty domain means any domain except WORKGROUP; since tblAdComputers is
            // left-joined, an asset without a matching AD row has a NULL DomainName and fails that
            // test as well.
            if (domain != string.Empty) {
                sql += "AND tblAdComputers.DomainName = @domain ";
            } else {
                sql += @"AND tblAdComputers.DomainName <> 'WORKGROUP' ";
            }

            // Role 3 keeps TypeID 2 assets, any other non-zero role such as 2 keeps TypeID 1, and
            // 0 adds no condition.
            if (int.Parse(domainroleid) == 3) {
                sql += "AND tblAssets.Typeid = 2 ";
            } else if (int.Parse(domainroleid) != 0) {
                sql += "AND tblAssets.Typeid = 1 ";
            }

            sql += @"GROUP BY LogFile,EventCode,source,RoleName ) temptable  GROUP BY LogFile,EventCode,source,RoleName ORDER BY HowMany DESC";
            // @domain is always bound, even when the SQL built above does not use it.
            result = DB.ExecuteDataset(sql, DB.NewDBParameter("@domain", domain), DB.NewDBParameter("@days", dayss));
        }
    }
}
