<%@ Page Language="C#" Inherits="LS.Pages.EditReport" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Edit report</title></head>
<body>
<form id="form1" runat="server">
  <a id="prevlink" href="<%: prevlink %>">Back</a>
  <% if (showTitle) { %><h2 id="reporttitle"><%: reporttitle %></h2><% } %>
  <textarea id="SQL" name="SQL" rows="20" cols="100"><%: SQL %></textarea>
  <div id="lastsaved">Last saved: <%: lastsaved %> by <%: lastsavedby %></div>
</form>
</body>
</html>
