<%@ Page Language="C#" Inherits="LS.Pages.Widgets" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Widgets</title></head>
<body>
<h3>Widgets</h3>
<table id="widgets"><% foreach (System.Data.DataRow r in widgets.Rows) { %><tr><% foreach (var v in r.ItemArray) { %><td><%: v %></td><% } %></tr><% } %></table>
<h3>Standard widgets</h3>
<table id="standardWidgets"><% foreach (System.Data.DataRow r in standardWidgets.Rows) { %><tr><% foreach (var v in r.ItemArray) { %><td><%: v %></td><% } %></tr><% } %></table>
<h3>Icons</h3>
<ul id="icons"><% foreach (string icon in icons) { %><li><img src="icons/<%: icon %>" alt="<%: icon %>" /></li><% } %></ul>
</body>
</html>
