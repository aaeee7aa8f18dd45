<%@ Page Language="C#" Inherits="LS.Pages.ServerLog" %>
<!DOCTYPE html>
<html>
<head><title>Server log</title></head>
<body>
  <form method="get"><select name="scanserver"><% foreach (System.Data.DataRow r in servers.Rows) { %><option<%= r["scanserver"].ToString() == scanserver ? " selected" : "" %>><%: r["scanserver"] %></option><% } %></select></form>
  <asp:GridView ID="log" runat="server" />
</body>
</html>
