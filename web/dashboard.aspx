<%@ Page Language="C#" Inherits="LS.Pages.DashboardPages" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Dashboard pages</title></head>
<body>
<h3>Dashboard pages</h3>
<table id="Pages"><% foreach (System.Data.DataRow r in Pages.Rows) { %><tr><% foreach (var v in r.ItemArray) { %><td><%: v %></td><% } %></tr><% } %></table>
<h3>Report pages</h3>
<table id="Reportpages"><% foreach (System.Data.DataRow r in Reportpages.Rows) { %><tr><% foreach (var v in r.ItemArray) { %><td><%: v %></td><% } %></tr><% } %></table>
<h3>Advanced settings</h3>
<table id="Advancedsettings"><% foreach (System.Data.DataRow r in Advancedsettings.Rows) { %><tr><% foreach (var v in r.ItemArray) { %><td><%: v %></td><% } %></tr><% } %></table>
</body>
</html>
