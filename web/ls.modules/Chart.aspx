<%@ Page Language="C#" Inherits="LS.Pages.ChartWidget" %>
<form id="WidgetForm" runat="server">
  <h3><%: title %></h3>
  <div id="error"><%: error %></div>
  <script type="text/javascript">var chart = { type: '<%= chartoptions %>', data: [<%= chartdata != null && chartdata.Count > 0 ? chartdata[0] : "" %>], ticks: <%= ticks ?? "[]" %>, legend: <%= legend ?? "[]" %>, legendposition: '<%: legendposition %>', showlegend: <%= showlegend ? "true" : "false" %>, height: <%= height %> };</script>
  <asp:DataGrid ID="tabledata" runat="server" />
  <asp:DropDownList ID="report" runat="server" />
  <asp:RadioButtonList ID="charttype" runat="server"><asp:ListItem Value="columns" /><asp:ListItem Value="pie" /><asp:ListItem Value="bars" /></asp:RadioButtonList>
  <asp:TextBox ID="txtheight" runat="server" />
  <asp:CheckBox ID="chkdatatable" runat="server" /><asp:CheckBox ID="chkShowlegend" runat="server" />
  <asp:DropDownList ID="drplegendposition" runat="server"><asp:ListItem Value="Bottom" /><asp:ListItem Value="Top" /><asp:ListItem Value="Left" /><asp:ListItem Value="Right" /></asp:DropDownList>
</form>
