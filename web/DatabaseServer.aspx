<%@ Page Language="C#" MasterPageFile="~/ScanServer.master" Inherits="LS.Pages.DatabaseServer" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
  <select name="scanserver"><% foreach (System.Data.DataRow r in servers.Rows) { %><option<%= r["name"].ToString() == scanserver ? " selected" : "" %>><%: r["name"] %></option><% } %></select>
  <asp:TextBox ID="ID" runat="server" /> <asp:TextBox ID="Name" runat="server" /> <asp:TextBox ID="UserName" runat="server" />
  <asp:TextBox ID="Domain" runat="server" /> <asp:TextBox ID="txt_description" runat="server" />
  <asp:CheckBox ID="ResetPic" runat="server" /> <asp:CheckBox ID="DetailsPic" runat="server" /> <asp:CheckBox ID="ErrorPic" runat="server" />
  <asp:CheckBox ID="InfoPic" runat="server" /> <asp:CheckBox ID="NetworkPic" runat="server" /> <asp:CheckBox ID="DebugPic" runat="server" />
  <asp:TextBox ID="LdaSrv" runat="server" /> <asp:TextBox ID="LdaDir" runat="server" /> <asp:TextBox ID="LdaUsr" runat="server" />
  <asp:TextBox ID="LdaPwd" runat="server" TextMode="Password" /> <asp:CheckBox ID="LdaCheck" runat="server" /> <asp:CheckBox ID="LdaLdaps" runat="server" />
  <asp:CheckBox ID="chkWins" runat="server" /> <asp:TextBox ID="txt_sqlinstance" runat="server" /> <asp:CheckBox ID="show_warning" runat="server" />
  <asp:CheckBox ID="scan_absent" runat="server" /> <asp:CheckBox ID="delete_inactivecomptrigger" runat="server" />
  <asp:CheckBox ID="chkwmi" runat="server" /> <asp:CheckBox ID="chkssh" runat="server" />
  <asp:CheckBox ID="chkagentscan" runat="server" /> <asp:TextBox ID="AgentDays" runat="server" />
  <asp:CheckBox ID="chkevery" runat="server" /> <asp:CheckBox ID="chkagentlog" runat="server" /> <asp:CheckBox ID="chkagentupdate" runat="server" /> <asp:CheckBox ID="chkagentremove" runat="server" />
  <asp:TextBox ID="LoadDBOne" runat="server" /> <asp:TextBox ID="LoadDBTwo" runat="server" />
  <asp:TextBox ID="Ftp" runat="server" /> <asp:TextBox ID="FtpUser" runat="server" /> <asp:TextBox ID="FtpPass" runat="server" /> <asp:TextBox ID="FtpPwc" runat="server" />
  <asp:CheckBox ID="ftp_notify" runat="server" />
</asp:Content>
