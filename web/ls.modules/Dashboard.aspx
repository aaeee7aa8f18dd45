<%@ Page Language="C#" Inherits="LS.Pages.DashboardWidget" %>
<form id="WidgetForm" runat="server">
  <asp:DropDownList ID="SelectPage" runat="server" DataTextField="PAGE_NAME" DataValueField="PAGE_ID" />
  <ul id="reports"><% if (dsreports != null) foreach (System.Data.DataRow r in dsreports.Rows) { %><li id="<%: r["ARH_Id"] %>"><%: r["ARH_Title"] %></li><% } %></ul>
</form>
