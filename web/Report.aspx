<%@ Page Language="C#" Inherits="LS.Pages.Report" %>
<!DOCTYPE html>
<html>
<head runat="server"><title><%: title %></title></head>
<body>
<form id="form1" runat="server">
  <h2 id="title"><%: title %></h2>
  <% if (dschanges != null) { %>
  <div id="changetypes"><asp:Repeater ID="changetypes" runat="server"><ItemTemplate><a href="Report.aspx?id=changelog&amp;changetype=<%# HttpUtility.UrlEncode(Eval("ChangeType").ToString()) %>"><%# HttpUtility.HtmlEncode(Eval("ChangeType").ToString()) %> (<%# Eval("Total") %>)</a> </ItemTemplate></asp:Repeater></div>
  <% } %>
  <% if (errormessage != string.Empty) { %><div id="errormessage"><%: errormessage %></div><% } %>
  <div id="report" data-name="<%: reportname %>" data-count="<%= count %>" data-assetid="<%= hasassetid %>" data-state="<%= hasthestate %>" data-params="<%: dbParams %>">
    <a id="reportlink" href="<%: url %>"><%: reportname %></a>
    <% if (!readonlyrep) { %><a id="editreport" href="EditReport.aspx?ReportID=<%: HttpUtility.UrlEncode(reportname) %>&amp;ReportTitle=<%: HttpUtility.UrlEncode(title) %>">Edit report</a><% } %>
    <span id="count"><%= count %> rows</span>
  </div>
  <asp:GridView ID="grid" runat="server" />
</form>
</body>
</html>
