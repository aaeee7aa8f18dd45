<%@ Page Language="C#" Inherits="LS.Pages.Serveroptions" EnableEventValidation="false" %>
<!DOCTYPE html>
<html>
<head><title>Server options</title></head>
<body>
<form id="form1" runat="server">
  <h3><%: servername %></h3>
  <asp:TextBox ID="portnumber" runat="server" /> <asp:TextBox ID="ipfilter" runat="server" /> <asp:TextBox ID="timelimit" runat="server" />
  <asp:CheckBox ID="usewmilookups" runat="server" /> <asp:CheckBox ID="usesnmplookups" runat="server" /> <asp:CheckBox ID="enablesnmpv1" runat="server" />
  <asp:CheckBox ID="networkrange1" runat="server" /> <asp:CheckBox ID="networkrange1proto" runat="server" />
  <asp:CheckBox ID="networkrange2" runat="server" /> <asp:CheckBox ID="networkrange2proto" runat="server" />
  <asp:TextBox ID="esmtpaddress" runat="server" /> <asp:TextBox ID="esmtpport" runat="server" /> <asp:TextBox ID="mailsubject" runat="server" />
  <asp:CheckBox ID="esmtpauth" runat="server" /> <asp:CheckBox ID="esmtpssl" runat="server" /> <asp:CheckBox ID="esmtpreplyto" runat="server" />
  <asp:CheckBox ID="systemtrays" runat="server" /> <asp:CheckBox ID="runservice" runat="server" />
  <asp:TextBox ID="key" runat="server" /> <asp:TextBox ID="totalips" runat="server" /> <asp:TextBox ID="usedips" runat="server" />
  <input type="submit" value="Save" />
</form>
</body>
</html>
