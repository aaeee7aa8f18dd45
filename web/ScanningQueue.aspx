<%@ Page Language="C#" Inherits="LS.Pages.ScanningQueue" %>
<!DOCTYPE html>
<html>
<head><title>Scan queue</title></head>
<body>
  <form method="get"><select name="scanserver"><% foreach (System.Data.DataRow r in Servers.Rows) { %><option<%= r["servername"].ToString() == Scanserver ? " selected" : "" %>><%: r["servername"] %></option><% } %></select></form>
  <div id="server"><% if (Serverinfo != null) { %><%: Serverinfo["servername"] %>: <%: Serverinfo["serverstate"] %><% } %></div>
  <div id="license"><%: license %></div>
  <h3>IP scan queue</h3><div id="ipscanproc"><%= Ipscanproc %> of <%= Ipscanp.Rows.Count %> in progress</div><asp:GridView ID="IpscanpGrid" runat="server" />
  <h3>Computers being scanned</h3><div id="windowsscanproc"><%= Windowsscanproc %> of <%= Windowsscanning.Rows.Count %> active</div><asp:GridView ID="WindowsscanningGrid" runat="server" />
</body>
</html>
