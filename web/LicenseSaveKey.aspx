<%@ Page Language="C#" Inherits="LS.Pages.LicenseSaveKey" %>
<!DOCTYPE html>
<html>
<head><title>Licence key</title></head>
<body>
<form id="form1" runat="server">
  <asp:TextBox ID="licensekey" runat="server" TextMode="MultiLine" />
  <input type="submit" value="Save" />
</form>
</body>
</html>
