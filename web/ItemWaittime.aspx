<%@ Page Language="C#" MasterPageFile="~/Main.master" Inherits="LS.Pages.ItemWaittime" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
  <h2>Wait times</h2>
  <table id="waittimes">
  <% foreach (var item in waitinfo) { %>
    <tr><th><%: item.Key %></th>
    <% foreach (string column in item.Value) if (column != string.Empty) { %><td><input type="text" name="<%: column %>" value="<%: waittime.Rows[0][column] %>" /></td><% } %>
    </tr>
  <% } %>
  </table>
</asp:Content>
