<%@ Page Language="C#" Inherits="LS.Pages.AssetGroups" %>
<!DOCTYPE html>
<html>
<head><title>Asset groups</title></head>
<body>
<form id="form1" runat="server">
  <h3>Scan ranges</h3><asp:GridView ID="ranges" runat="server" />
  <h3>Asset groups</h3><asp:GridView ID="groups" runat="server" />
  <h3>Standard asset groups</h3><asp:GridView ID="standardgroups" runat="server" />
  <h3>Assets to add</h3><asp:GridView ID="staged" runat="server" />
</form>
</body>
</html>
