<%@ Page Language="C#" Inherits="LS.Pages.ScanningMethods" %>
<!DOCTYPE html>
<html>
<head><title>Scanning methods</title></head>
<body>
<form id="form1" runat="server">
  <select name="scanserver" onchange="this.form.submit()"><% foreach (System.Data.DataRow r in servers.Rows) { %><option<%= r["servername"].ToString() == scanserver ? " selected" : "" %>><%: r["servername"] %></option><% } %></select>
  <h3>Server</h3><asp:GridView ID="serverDetailsGrid" runat="server" />
  <h3>Domains</h3><asp:GridView ID="domainsGrid" runat="server" />
  <h3>OU filter</h3><asp:GridView ID="oUfilterGrid" runat="server" />
  <h3>Site filter</h3><asp:GridView ID="sitefilterGrid" runat="server" />
  <h3>Workgroups</h3><asp:GridView ID="workgroupsGrid" runat="server" />
  <h3>IP ranges</h3><asp:GridView ID="ipscanrangesGrid" runat="server" />
  <h3>Excluded IP addresses</h3><asp:GridView ID="ipExcludeGrid" runat="server" />
  <h3>Event log schedule</h3><asp:GridView ID="eventlogscheduleGrid" runat="server" />
  <h3>Scheduled scans</h3><asp:GridView ID="scheduledscanGrid" runat="server" />
  <h3>User schedule</h3><asp:GridView ID="tsysuserscheduleGrid" runat="server" />
  <h3>IP range credentials</h3><asp:GridView ID="tsysIPRangeCredentialsGrid" runat="server" />
  <h3>Do not scan</h3><asp:GridView ID="tsysDonotscanGrid" runat="server" />
</form>
</body>
</html>
