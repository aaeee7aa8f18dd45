<%@ Page Language="C#" Inherits="LS.Pages.UserPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>User</title></head>
<body>
  <h1 id="username"><%: Page.Header.Title %></h1>
  <div id="actionpath"><%: actionpath %></div>
  <asp:GridView ID="user" runat="server" />
  <h3>Logged on to</h3><asp:GridView ID="computers" runat="server" ShowHeaderWhenEmpty="true" />
  <asp:GridView ID="basic" runat="server" /> <asp:GridView ID="advanced" runat="server" />
</body>
</html>
