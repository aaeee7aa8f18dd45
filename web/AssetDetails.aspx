<%@ Page Language="C#" MasterPageFile="~/AssetMaster.master" Inherits="LS.Pages.AssetDetails" %>
<asp:Content ContentPlaceHolderID="assethead" runat="server">
  <% if (assetDashboard) { %><div id="assetdashboard">Asset dashboard</div><% } %>
  <asp:PlaceHolder ID="sections" runat="server" />
  <div id="upload">
    <input type="hidden" name="action" value="" />
    <asp:FileUpload ID="fileup" runat="server" /> <asp:TextBox ID="txtdocname" runat="server" />
  </div>
</asp:Content>
