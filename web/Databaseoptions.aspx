<%@ Page Language="C#" Inherits="LS.Pages.Databaseoptions" %>
<% if (size != null) { %><table id="rowcounts"><% foreach (var t in size) { %><tr><td><%: t.Key %></td><td><%= t.Value %></td></tr><% } %></table><% } %>
<asp:GridView ID="tablespace" runat="server" />
