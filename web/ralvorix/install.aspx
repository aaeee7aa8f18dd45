<%@ Page Language="C#" Inherits="LS.Pages.ConfigurationStart" %>
<!DOCTYPE html>
<html>
<head><title>Configuration</title></head>
<body>
<form id="form1" runat="server">
  <div id="edition"><%: licenseEdition %></div>
  <div id="validuntil"><%: validuntil %></div>
  <div id="status"><%: licenseStatus %></div>
  <div id="freeortrial"><%= FreeOrTrial %></div>
  <div id="serviceversion"><%: serviceversion %></div>
  <div id="webversion"><%: webversion %></div>
  <div id="updates"><%= updates %></div>
  <asp:GridView ID="services" runat="server" />
</form>
</body>
</html>
