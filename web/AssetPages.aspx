<%@ Page Language="C#" MasterPageFile="~/Main.master" Inherits="LS.Pages.AssetPages" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
  <h2>Custom asset actions</h2><asp:GridView ID="actions" runat="server" />
  <h2>Views</h2><asp:GridView ID="views" runat="server" />
  <h2>Asset links</h2><asp:GridView ID="assetlinks" runat="server" />
  <h2>Action files</h2>
  <ul id="iconlist"><% foreach (System.IO.FileInfo file in iconlist) { %><li><%: file.Name %></li><% } %></ul>
  <p id="downloadsfolder">Downloads folder: <%: tsysconfig.Rows.Count > 0 ? tsysconfig.Rows[0]["downloadsfolder"] : "" %></p>
</asp:Content>
