<%@ Page Language="C#" Inherits="LS.Pages.Creddetails" %>
<!DOCTYPE html>
<html>
<head><title>Credential details</title></head>
<body>
  <asp:GridView ID="gvDetails" runat="server" />
</body>
</html>
