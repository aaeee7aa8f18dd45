<%@ Page Language="C#" Inherits="LS.Pages.Wizard" %>
<!DOCTYPE html>
<html>
<head><title>First-run wizard</title></head>
<body>
<form id="form1" runat="server">
  <p>Server: <span id="server"><%: ServerName %></span>, domain: <span id="domain"><%: DNSDomainName %></span>, NetBIOS name: <span id="netbios"><%: NetbiosName %></span></p>
  <p><asp:Label ID="lblscanningmethod" runat="server" /></p>
  <p><asp:Label ID="lblDomain" runat="server" /></p>
  <fieldset><legend>Windows logon</legend>
    <label>User name <input type="text" name="WindowsUsername" /></label>
    <label>Password <input type="password" name="WindowsPassword" /></label>
    <label>Domain <input type="text" name="WindowsDomain" /></label>
  </fieldset>
  <p><asp:CheckBox ID="ScanIP" runat="server" Text="Scan the IP range" />
    <asp:TextBox ID="IPstart" runat="server" /> - <asp:TextBox ID="IPend" runat="server" /></p>
  <p><asp:CheckBox ID="ScanDom" runat="server" Text="Scan the domain or workgroup" />
  <% if (IsDomain) { %><asp:CheckBox ID="ScanUsers" runat="server" Text="Scan the domain's users" /><% } %></p>
  <fieldset><legend><asp:CheckBox ID="ScanSSH" runat="server" Text="Scan with SSH" /></legend>
    <label>User name <input type="text" name="SSHusername" /></label>
    <label>Password <input type="password" name="SSHpassword" /></label>
  </fieldset>
  <fieldset><legend><asp:CheckBox ID="ScanVMware" runat="server" Text="Scan VMware hosts" /></legend>
    <label>User name <input type="text" name="VMwareusername" /></label>
    <label>Password <input type="password" name="VMwarepassword" /></label>
  </fieldset>
  <p><asp:CheckBox ID="doUpdate" runat="server" Text="Update the database" />
    <asp:CheckBox ID="enablewarranty" runat="server" Text="Look up warranty information" /></p>
  <p>Date format <asp:DropDownList ID="ddlDateFormat" runat="server">
    <asp:ListItem Value="European">dd/MM/yyyy</asp:ListItem>
    <asp:ListItem Value="American">MM/dd/yyyy</asp:ListItem>
    <asp:ListItem Value="ISO">yyyy-MM-dd</asp:ListItem>
  </asp:DropDownList></p>
  <input type="submit" value="Finish" />
</form>
</body>
</html>
