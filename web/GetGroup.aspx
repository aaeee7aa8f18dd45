<%@ Page Language="C#" Inherits="LS.Pages.GetGroup" %>
<!DOCTYPE html>
<html>
<head><title>Groups of a user</title></head>
<body>
<form id="form1" runat="server">
  <h3>Groups of the user</h3><asp:GridView ID="groups" runat="server" />
  <h3>Groups the user is not in</h3><asp:GridView ID="excludedgroups" runat="server" />
  <h3>Granted groups</h3><asp:GridView ID="granted" runat="server" />
</form>
</body>
</html>
