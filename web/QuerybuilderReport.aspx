<%@ Page Language="C#" Inherits="LS.Pages.QuerybuilderReport" %>
<%@ Register TagPrefix="aqb" Namespace="ActiveDatabaseSoftware.ActiveQueryBuilder.Web.Control" Assembly="ActiveDatabaseSoftware.ActiveQueryBuilder" %>
<%@ Register TagPrefix="aqbs" Namespace="ActiveDatabaseSoftware.ActiveQueryBuilder.Web.Server" Assembly="ActiveDatabaseSoftware.ActiveQueryBuilder" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Query builder</title></head>
<body>
<form id="form1" runat="server">
  <asp:ScriptManager ID="ScriptManager1" runat="server" />
  Title: <input type="text" name="queryTitle" value="<%: reptitle %>" />
  <aqb:QueryBuilderControl ID="QueryBuilderControl1" runat="server" />
  <aqbs:StatusBar ID="StatusBar1" runat="server" />
  <asp:Button ID="save" runat="server" Text="Save" OnClick="Save_Click" />
  <asp:Button ID="execute" runat="server" Text="Run" OnClick="Execute_Click" />
  <% if (!string.IsNullOrEmpty(currenterror)) { %><div id="currenterror"><%: currenterror %></div><% } %>
  <textarea id="resultbox" rows="2" cols="100"></textarea>
</form>
</body>
</html>
