<%@ Page Language="C#" MasterPageFile="~/Main.master" Inherits="LS.Pages.Assets" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
  <asp:GridView ID="assets" runat="server" />
</asp:Content>
