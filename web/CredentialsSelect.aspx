<%@ Page Language="C#" Inherits="LS.Pages.CredentialsSelect" %>
<!DOCTYPE html>
<html>
<head><title>Select credentials</title></head>
<body>
<form id="form1" runat="server">
  <asp:GridView ID="gvCredentials" runat="server" />
</form>
</body>
</html>
