<%@ Page Language="C#" MasterPageFile="~/Main.master" Inherits="LS.Pages.Credentials" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
  <h2>Credentials</h2>
  <asp:GridView ID="gvCredentials" runat="server" />
  <h3>Global credentials</h3>
  <asp:GridView ID="gvGlobal" runat="server" />
  <h3>Domain credentials</h3>
  <asp:Repeater ID="rpDomains" runat="server"><ItemTemplate>
    <h4 class="domain"><%# Container.DataItem %></h4>
    <asp:GridView runat="server" DataSource='<%# Rows(domaincredentials, "domain", (string)Container.DataItem) %>' />
  </ItemTemplate></asp:Repeater>
  <h3>Unique IP credentials</h3>
  <asp:Repeater ID="rpUniqueIps" runat="server"><ItemTemplate>
    <h4 class="ip"><%# Container.DataItem %></h4>
    <asp:GridView runat="server" DataSource='<%# Rows(uniqueipcredentials, "ip", (string)Container.DataItem) %>' />
  </ItemTemplate></asp:Repeater>
  <h3>Windows credentials</h3>
  <asp:GridView ID="gvWindows" runat="server" />
  <h3>IP range credentials</h3>
  <asp:GridView ID="gvIPRanges" runat="server" />
</asp:Content>
