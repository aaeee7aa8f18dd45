<%@ Page Language="C#" Inherits="LS.Pages.AssetmappingActions" %>
<!DOCTYPE html>
<html>
<head><title>Asset mapping groups</title></head>
<body>
<form id="form1" runat="server">
  <asp:DropDownList ID="ddlGroupNodes" runat="server" />
</form>
</body>
</html>
