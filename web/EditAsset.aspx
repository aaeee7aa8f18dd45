<%@ Page Language="C#" MasterPageFile="~/AssetMaster.master" Inherits="LS.Pages.AssetEdit" %>
<asp:Content ContentPlaceHolderID="assethead" runat="server">
  <div id="assetform">
    <label>Name <input name="ASSETNAME" /></label> <label>IP address <input name="IPADDRESS" /></label>
    <select name="assettype"><% foreach (System.Data.DataRow r in dsAssetTypes.Rows) { %><option value="<%: r["TypeID"] %>"><%: r["Type"] %></option><% } %><option value="other">other</option></select>
    <label><input type="checkbox" name="isComputer" value="yes" /> Computer</label> <label><input type="checkbox" name="isLocked" value="yes" /> Locked</label> <label><input type="checkbox" name="isWindows" value="yes" /> Windows</label>
    <% foreach (string f in Fields) { %><label><%: f %> <input name="<%: f %>" /></label> <% } %>
    <% foreach (string f in Flags) { %><label><input type="checkbox" name="<%: f %>" value="yes" /> <%: f %></label> <% } %>
    <textarea name="NOTES"></textarea>
    <div id="groups"><% foreach (System.Data.DataRow r in dsAllGroups.Rows) { %><label><input type="checkbox" name="mappings" value="<%: r["id"] %>" /> <%: r["name"] %></label> <% } %></div>
    <input name="PASSETMAP" /> <span id="dateformat"><%: dateformat4Jquery %></span>
    <input type="submit" value="Save" />
  </div>
  <asp:PlaceHolder ID="sections" runat="server" />
</asp:Content>
