<%@ Page Language="C#" Inherits="LS.Pages.LicenseTracking" %>
<!DOCTYPE html>
<html>
<head><title>Licence tracking</title></head>
<body>
  <h3>Software licences</h3><asp:GridView ID="licenses" runat="server" />
  <h3>Product keys</h3><asp:GridView ID="oslicenses" runat="server" />
  <div id="currency"><%: CurrencySymbol %></div>
</body>
</html>
