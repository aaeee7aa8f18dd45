<%@ Page Language="C#" Inherits="LS.Pages.OneReportWidget" %>
<form id="WidgetForm" runat="server">
  <h3><%: title %></h3>
  <div id="error"><%: errormessage %></div>
  <div style="height:<%: height %>px"><table class="result"><% if (result != null) for (int i = 0; i < Math.Min(top, result.Rows.Count); i++) { var r = result.Rows[i]; %><tr><% foreach (var v in r.ItemArray) { %><td><%: v %></td><% } %></tr><% } %></table></div>
  <asp:DropDownList ID="report" runat="server" /><asp:TextBox ID="txtheight" runat="server" /><asp:TextBox ID="txttop" runat="server" />
</form>
