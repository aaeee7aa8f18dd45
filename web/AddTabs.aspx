<%@ Page Language="C#" Inherits="LS.Pages.AddTabs" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Dashboard tabs</title></head>
<body>
<form id="form1" runat="server">
  <asp:TextBox ID="txtTabs" runat="server" TextMode="MultiLine" />
  <asp:Button ID="save" runat="server" Text="Save" />
</form>
</body>
</html>
