<%@ Page Language="C#" Inherits="LS.Pages.EmailAlerts" %>
<!DOCTYPE html>
<html>
<head><title>E-mail alerts</title></head>
<body>
  <form method="get"><select name="site"><% foreach (System.Data.DataRow r in servers.Rows) { %><option value="<%: r["scanserver"] %>"<%= r["scanserver"].ToString() == scanserver ? " selected" : "" %>><%: r["sitename"] %></option><% } %></select></form>
  <form id="form1" runat="server">
  <h3>Event alerts</h3><asp:GridView ID="alerts" runat="server" />
  <h3>Mail groups</h3><asp:GridView ID="groups" runat="server" />
  <h3>Reports</h3><asp:GridView ID="reportlist" runat="server" />
  </form>
</body>
</html>
