<%@ Page Language="C#" Inherits="LS.BaseControl" %>
<form id="WidgetForm" runat="server"></form>
