<%@ Page Language="C#" Inherits="LS.Pages.EventFilterWidget" %>
<form id="WidgetForm" runat="server">
  <h3><%: title %></h3>
  <div style="height:<%: height %>px"><table class="result"><% if (result != null) foreach (System.Data.DataRow r in result.Rows) { %><tr><% foreach (var v in r.ItemArray) { %><td><%: v %></td><% } %></tr><% } %></table></div>
  <asp:TextBox ID="txttitle" runat="server" /><asp:TextBox ID="txtdays" runat="server" /><asp:TextBox ID="txttop" runat="server" /><asp:TextBox ID="txtheight" runat="server" /><asp:TextBox ID="nrFilters" runat="server" />
  <ul id="filters"><% foreach (var f in filters.Elements()) { %><li><%: f.Element("Field").Value %> <%: f.Element("Type").Value %> <%: f.Element("Value").Value %></li><% } %></ul>
  <select id="domainroles"><% foreach (System.Data.DataRow r in domainroles.Rows) { %><option value="<%: r["DomainRoleID"] %>"><%: r["RoleName"] %></option><% } %></select>
  <select id="ntlogfiles"><% foreach (System.Data.DataRow r in ntlogfiles.Rows) { %><option value="<%: r["ID"] %>"><%: r["EventlogName"] %></option><% } %></select>
  <select id="sources"><% foreach (System.Data.DataRow r in sources.Rows) { %><option value="<%: r["ID"] %>"><%: r["SourceName"] %></option><% } %></select>
</form>
