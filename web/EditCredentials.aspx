<%@ Page Language="C#" Inherits="LS.Pages.EditCredentials" %>
<!DOCTYPE html>
<html>
<head><title>Edit credential</title></head>
<body>
<form id="form1" runat="server">
  <img id="credImage" runat="server" alt="" /> <span id="lblType" runat="server"></span>
  <input type="hidden" id="txtCredID" runat="server" />
  <label>Name <input type="text" id="txtName" runat="server" /></label>
  <label>Login <input type="text" id="txtLogin" runat="server" /></label>
  <label>Password <input type="text" id="txtPassword1" runat="server" /></label>
  <label>Repeat password <input type="text" id="txtPassword2" runat="server" /></label>
  <input type="submit" value="Save" />
</form>
</body>
</html>
