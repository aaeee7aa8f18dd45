<%@ Page Language="C#" Inherits="LS.Pages.EventSummaryWidget" %>
<form id="WidgetForm" runat="server">
  <h3><%: displaydomainrole %> <%: domain %> (<%= dayss %>)</h3>
  <table class="result"><% if (result != null) foreach (System.Data.DataRow r in result.Rows) { %><tr><% foreach (var v in r.ItemArray) { %><td><%: v %></td><% } %></tr><% } %></table>
  <asp:TextBox ID="txtdomain" runat="server" /><asp:TextBox ID="days" runat="server" /><asp:DropDownList ID="domainrole" runat="server" />
</form>
