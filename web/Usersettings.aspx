<%@ Page Language="C#" Inherits="LS.Pages.Usersettings" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>User settings</title></head>
<body>
<form id="form1" runat="server">
  <div id="webusername"><%: webusername %></div>
  <div id="dateformat"><%: dateformat %></div>
  <label><input type="radio" name="dateformat" value="european"<%= dateformat == "dd/MM/yyyy" ? " checked=\"checked\"" : "" %> />dd/MM/yyyy</label>
  <label><input type="radio" name="dateformat" value="us"<%= dateformat == "MM/dd/yyyy" ? " checked=\"checked\"" : "" %> />MM/dd/yyyy</label>
  <label><input type="radio" name="dateformat" value="iso"<%= dateformat == "yyyy/MM/dd" ? " checked=\"checked\"" : "" %> />yyyy/MM/dd</label>
  <asp:Button ID="save" runat="server" Text="Save" />
</form>
</body>
</html>
