<%@ Page Language="C#" MasterPageFile="~/Main.master" Inherits="LS.Pages.Default" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
  <div id="pageHeader" runat="server">
    <asp:RadioButtonList ID="template" runat="server" AutoPostBack="true" RepeatDirection="Horizontal">
      <asp:ListItem Value="1" /><asp:ListItem Value="2" /><asp:ListItem Value="3" /><asp:ListItem Value="4" />
      <asp:ListItem Value="5" /><asp:ListItem Value="6" /><asp:ListItem Value="7" /><asp:ListItem Value="8" />
    </asp:RadioButtonList>
  </div>
  <asp:DataList ID="listDiv" runat="server" RepeatDirection="Horizontal">
    <ItemTemplate><a href="Default.aspx?id=<%# Eval("Pagename_ID") %>"><%# Eval("Name") %></a></ItemTemplate>
  </asp:DataList>
  <div id="mainWidgets" runat="server"></div>
  <script type="text/javascript">/* <%= numberOfWidgets %> widgets */ <%= loadertext %></script>
</asp:Content>
