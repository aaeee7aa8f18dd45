<%@ Page Language="C#" MasterPageFile="~/Main.master" Inherits="LS.Pages.my_licenses" %>
<asp:Content ContentPlaceHolderID="cph_MainContent" runat="server">
  <div id="currency"><%= currentsymbol %></div>
  <div id="dateformat"><%: dateformat4jquery %></div>
  <h3>Licence</h3><asp:GridView ID="results" runat="server" />
  <h3>Licence types</h3><asp:GridView ID="types" runat="server" />
  <asp:FileUpload ID="file_lic" runat="server" />
  <asp:TextBox ID="txt_filename" runat="server" />
  <asp:TextBox ID="txt_newfilename" runat="server" />
</asp:Content>
